/*
 * Static hub for the current play session. It holds the loaded MapSave and, in replay mode, a
 * GameReplay that plays over a fresh copy of the level. It raises step, best-step, unlock, refresh
 * and pass events for listeners. LoadSave clears replay mode, while both LoadReplay overloads
 * start from an unplayed level copy and rewind the replay. PassGame updates the best result, posts
 * the replay, unlocks the next level and opens the end page. The user name, unlocked level and
 * sound switches persist in PlayerPrefs.
 */
using UnityEngine;
public class GameController
{
	public static event System.Action<int> onStepUpdate;
    public static event System.Action onRefresh;
	public static event System.Action<int,int> onBestStepUpdate;
    public static event System.Action onLevelUnlocked;
	public static event System.Action onLevelPass;

	private static MapSave _save = null;
	private static GameReplay _replay = null;
	private static bool _replayMode = false;

	public static void LoadSave(int index)
	{
		_save = MapSaveManager.Load(index);
		_replayMode = false;
		_replay = null;
	}

	public static void LoadReplay(GameReplay replay,int level,string playerName)
	{
		_replay = replay;
		// Replays run on a fresh copy from LoadNew, so the player's cached save is not touched,
		// and SaveGame returns early in replay mode.
		_save = MapSaveManager.LoadNew(level);
		_replayMode = true;
		_replay.ResetStep();
		replayUserName = playerName;
	}

	public static void LoadReplay(int index)
	{
		// Plays back the player's own best record for this level and labels it with the stored
		// user name.
		_replay = MapSaveManager.Load(index).bestReplay;
		_save = MapSaveManager.LoadNew(index);
		_replayMode = true;
		_replay.ResetStep();
		replayUserName = GameController.userName;
	}

	public static string replayUserName{
		get;
		set;
	}

	public static bool isReplayMode
	{
		get
		{
			return _replayMode;
		}
	}

	public static GameReplay replay
	{
		get
		{
			return _replay;
		}
	}

	public static MapSave currentSave
	{
		get
		{
			return _save;
		}
	}

	public static string UUID
	{
		get
		{
			return SystemInfo.deviceUniqueIdentifier;
		}
	}

	public static string userName
	{
		get
		{
			return PlayerPrefs.GetString("user_name",string.Empty);
		}

		set
		{
			PlayerPrefs.SetString("user_name",value);
		}
	}

	public static void AddStep(Point2 pos,Direction dir)
	{
		// onStepUpdate fires only when the merged count changes. A move that starts on the cell
		// where the previous move's piece landed merges into that step and adds nothing.
		int prevStepCount = currentSave.record.mergedStepCount;
		currentSave.AddStep(pos,dir);
		int curStepCount = currentSave.record.mergedStepCount;
		if(prevStepCount != curStepCount)
		{
			onStepUpdate.Invoke(curStepCount);
		}
	}

	public static GameRecord.Step NextStep()
	{
		// Advances the replay cursor and returns null once the last step has been consumed;
		// listeners still get the updated count.
		GameRecord.Step next =  replay.NextStep();
		if(onStepUpdate != null)
		{
			onStepUpdate.Invoke(replay.currentMergedStep);
		}
		return next;
	}

	public static int currentStep
	{
		get
		{
			// Returns 0 before any save is loaded. In replay mode it reports the replay's
			// progress; otherwise it reports the save's own merged count.
			if(currentSave == null)
			{
				return  0;
			}
			if(_replayMode)
			{
				return replay.currentMergedStep;
			}
			else
			{
				return currentSave.mergedStep;
			}
		}
	}

	public static int bestStep
	{
		get
		{
			if(currentSave == null)
			{
				return 0;
			}
			if(_replayMode)
			{
				// In replay mode the "best" is the replay's full merged length, so the UI shows
				// progress against the replay.
				return replay.totalMergedStep;
			}
			else
			{
				return currentSave.bestMergedStep;
			}
		}
	}

	public static void SaveGame()
	{
		if(currentSave == null)
		{
			return;
		}
		if(isReplayMode)
		{
			return;
		}
		Debug.Log("SaveGame");
		currentSave.Save();
	}

	static void PostRecord()
	{
		// Reports the unlocked-level count to the same leaderboard as GameCenterButton. It does
		// nothing without an authenticated user and ignores the result.
		if(Social.Active.localUser.authenticated)
		{
			Social.ReportScore(unlockLevel,"grp.Klotski_TotalPass",(bool success)=>{
				
			});
		}
	}

	//return : not null if post
	public static CloudSocial.PostRequest PostLevelReplay()
	{
		
		// Uploads only a completed level that has a best replay, and only when a user name is
		// stored. The score is the replay's merged step count, and the board key is built from the
		// save id.
		Debug.Log("PostLevelReplay");
		if(!currentSave.record.completed)
		{
			return null;
		}
		GameReplay replay = currentSave.bestReplay;
		if(replay == null)
		{
			Debug.LogError("There is no best replay for this level");
			return null;
		}
		//no name , no uploading.
		if(string.IsNullOrEmpty(userName))
		{
			return null;
		}
		CloudSocial.PostRequest postReq = CloudSocial.PostScore("A_5_KL_Level_"+currentSaveID,UUID,userName,replay.totalMergedStep,true,replay.Encode());
		postReq.onCompleted += ()=>{
			Debug.Log("PostLevelReplay completed");
			if(!postReq.success)
			{
				Debug.LogError(postReq.error);
			}
		};
		return postReq;
	}

	public static void PassGame()
	{
		// The record must be marked completed before PostLevelReplay runs, because that method
		// returns null for incomplete records.
		currentSave.record.completed = true;

		//存储最佳步数
		if(currentSave.mergedStep < currentSave.bestMergedStep || currentSave.bestMergedStep == 0)
		{
			// A bestMergedStep of 0 means no best yet, so the first completion always becomes the
			// best. For example, best 0 and current 12 stores 12, and a later run of 10 replaces
			// it.
			currentSave.UpdateBest();
			if(onBestStepUpdate != null)
			{
				onBestStepUpdate.Invoke(currentSave.index,currentSave.bestMergedStep);
			}

			PostLevelReplay();
		}

		// Unlocks only when the furthest unlocked level is passed. With unlockLevel 3, passing
		// index 3 raises it to 4, while passing index 1 leaves it unchanged. The setter persists
		// the value and raises onLevelUnlocked.
		if(currentSave.index >= unlockLevel)
		{
			unlockLevel++;
			PostRecord();
		}
		// The end page's step text is set before the page is shown on top of the current one.
		var end = UISceneManager.current.FindUIByName("PageEnd").GetComponent<GamEndView>();
		end.step = currentSave.mergedStep;
		UISceneManager.current.ToPage("PageEnd",UIScene.PageMode.Additive);
		if(onLevelPass != null)
		{
			onLevelPass.Invoke();
		}

		if(iRate.shouldPromptForRating)
		{
			iRate.PromptForRating();
		}
	}

	public static void Refresh()
	{
		//reset tutorial
		tutorialStep = 0;
		//reset game
		if(_replayMode)
		{
			// A replay refresh reloads a clean level copy and rewinds the same replay under the
			// same name.
			LoadReplay(_replay,_save.index,replayUserName);
		}
		else
		{
			// Reset swaps in a clean copy of the level but keeps its best replay.
			_save = MapSaveManager.Reset(_save.index);
		}
		if(onRefresh != null)
		{
			onRefresh.Invoke();
		}
	}

	public static int tutorialStep = 0;

	public static Character currentTutorialChara
	{
		get
		{
			// tutorialStep indexes TutorialData.steps directly, so it must stay inside that array
			// while the tutorial is running.
			var step = TutorialData.steps[tutorialStep];
			return CharacterManager.FindByPosition(step.from);
		}
	}


	public static Direction currentTutorialDir
	{
		get
		{
			var step = TutorialData.steps[tutorialStep];
			return step.dir;
		}
	}

	public static bool shouldEnableTutorial
	{
		get
		{
			// The tutorial applies only to the first level before any move has been recorded, and
			// it needs a loaded save.
			return currentSaveIndex == 0 && currentSave.record.totalStep == 0;
		}
	}

	public static bool isInTutorial
	{
		get;set;
	}

	public static System.Action<int> onTutorialStepUpdate;

	public static void NextTutorialStep()
	{
		tutorialStep ++ ;
		if(onTutorialStepUpdate != null)
		{
			onTutorialStepUpdate.Invoke(tutorialStep);
		}
	}

	public static int currentSaveIndex
	{
		get
		{
			return currentSave.index;
		}
	}

	public static string currentSaveID
	{
		get
		{
			return currentSave.id;
		}
	}

	public static MapSave NextSave()
	{
		// Saves progress first, then loads the following level. Past the last level, Load yields
		// null and no save is current.
		SaveGame();
		LoadSave(currentSaveIndex + 1);
		return currentSave;
	}
	
	public static MapSave PreSave()
	{
		SaveGame();
		// Clamped at 0, so PreSave on the first level reloads that level.
		int index = currentSaveIndex > 0 ? currentSaveIndex - 1 : 0;
		LoadSave(index);
		return currentSave;
	}

	public static int unlockLevel
	{
		get
		{
			// Holds the highest unlocked level index; LevelBox locks entries above it.
			return PlayerPrefs.GetInt("UnlockLevel",0);
		}
		
		set
		{
			PlayerPrefs.SetInt("UnlockLevel",value);
			if(onLevelUnlocked != null)
			{
				onLevelUnlocked.Invoke();
			}
		}
	}

	public static int openCount
	{
		get
		{
			return PlayerPrefs.GetInt("open_count",0);
		}
		
		set
		{
			PlayerPrefs.SetInt("open_count",value);
		}
	}
		
	public static bool isMusicOn
	{
		get
		{
			// Both sound switches default to on when they have never been set.
			return PlayerPrefs.GetInt("music_on",1) == 1;
		}
		
		set
		{
			PlayerPrefs.SetInt("music_on",value?1:0);
			if(onMusicGateUpdate != null)
			{
				onMusicGateUpdate.Invoke(value);
			}
		}
	}

	public static bool isSoundOn
	{
		get
		{
			return PlayerPrefs.GetInt("sound_on",1) == 1;
		}
		
		set
		{
			PlayerPrefs.SetInt("sound_on",value?1:0);
			if(onSoundGateUpdate != null)
			{
				onSoundGateUpdate.Invoke(value);
			}
		}
	}

	/// <summary>
	/// These are resolved once, when the class is first used; the free-version address is the
	/// default.
	/// </summary>
	public static string PAID_VERSION_DOWNLOAD_URL = iOSUtils.GetAppDownloadUrl("APP_STORE_ID_PAID");
	public static string FREE_VERSION_DOWNLOAD_URL = iOSUtils.GetAppDownloadUrl("APP_STORE_ID_FREE");
	public static string iOSDownloadUrl =  FREE_VERSION_DOWNLOAD_URL;
	
	public static System.Action<bool> onMusicGateUpdate;
	public static System.Action<bool> onSoundGateUpdate;
};
