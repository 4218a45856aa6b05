/*
 * A rank entry with a play button; it exposes the button's click event and shows or hides the
 * button through clickable.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class LevelRankItem : RankItem
{
	[SerializeField]
	private Button _playBtn;

	public UnityEvent onClick
	{
		get
		{
			return _playBtn.onClick;
		}
	}

	public bool clickable
	{
		set
		{
			_playBtn.gameObject.SetActive(value);
		}
	}

}
