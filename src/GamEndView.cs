/*
 * Runs the level-complete page. When its UIPage is shown, it plays the win sound, shows the share
 * board and tries an interstitial ad half a second later. TryToRank sends players with no stored
 * name to the input page first.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class GamEndView : MonoBehaviour
{
	[SerializeField]
	private ShareBoard _shareBoard;
	[SerializeField]
	private Text _step;

	public int step
	{
		set
		{
			// The step count is wrapped in a red color tag and passed as the format argument of
			// the localized text.
			_step.text = ULocalization.Localize.GetValue("pass_level_des","<color=#FF0000FF>" + value + "</color>");
		}
	}

	public void Awake()
	{
		GetComponent<UIPage>().onShow.AddListener(()=>{
			AudioController.Play("win",0.5f);
			_shareBoard.Show();
			StartCoroutine(ShowAd());
		});
	}

	IEnumerator ShowAd()
	{
		yield return new WaitForSeconds(0.5f);
		ADController.TryShowInterestitial();
	}

	public void TryToRank()
	{
		RankController.ID = GameController.currentSaveID;
		if(string.IsNullOrEmpty(GameController.userName))
		{
			UISceneManager.current.ToPageAdditive("PageInput");
		}
		else
		{
			UISceneManager.current.ToPage("PageRank");
		}
	}
}
