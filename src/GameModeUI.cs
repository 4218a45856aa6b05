/*
 * A thin view wrapper for a mode panel: the setters put a title in its Text and show or hide the
 * replay button, and Show and Hide toggle the whole object.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class GameModeUI : MonoBehaviour
{
	[SerializeField]
	private Text _title;
	[SerializeField]
	private ToReplayButton _replayButton;

	public bool isReplayVisible
	{
		set
		{
			_replayButton.gameObject.SetActive(value);
		}
	}

	public string title
	{
		set
		{
			_title.text = value;
		}
	}

	public void Show()
	{
		gameObject.SetActive(true);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}
	
}
