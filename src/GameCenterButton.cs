/*
 * A button that reports the unlocked-level count as a score to the platform leaderboard and then
 * opens the leaderboard UI. It authenticates the local user first if needed. Awake hides the
 * button, so other code must activate it.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class GameCenterButton : MonoBehaviour
{
    private const string _rankID = "grp.Klotski_TotalPass";
	void Awake()
	{
		GetComponent<Button>().onClick.AddListener(() => {
			ToLeaderboard();
		});

		gameObject.SetActive(false);
	}

	void ToLeaderboard()
	{
		if(Social.Active.localUser.authenticated)
		{
			Social.ReportScore(GameController.unlockLevel,_rankID,(bool success) => {
	            if(success)
	            {
	            	Social.ShowLeaderboardUI();
	            }
	        });
		}
		else
		{
			Social.Active.localUser.Authenticate((bool authenticated)=>{
	            if(authenticated)
	            {
	            	Social.ReportScore(GameController.unlockLevel,_rankID,(bool success) => {
			            if(success)
			            {
			            	Social.ShowLeaderboardUI();
			            }
			        });
	            }
	        });
		}
	}
}
