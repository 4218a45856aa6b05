/*
 * Plays back a saved game one move at a time on a GameBox in replay mode. OnShow builds the board
 * once and reloads the current save, and each Next call applies one recorded step until the replay
 * ends, then opens the end page with the step count and player name.
 */
using UnityEngine;
using UnityEngine.UI;
using ULocalization;

public class PageReplay : MonoBehaviour {
	private GameBox gameBox;
	[SerializeField]private  Button _nextBtn;

	public void OnShow () {
		if (gameBox == null) {
			// Made only once and kept; as first sibling it draws beneath the page's other
			// controls.
			gameBox = UAssets.LoadInstantiate<GameBox>("Assets/Prefabs/GameBox.prefab");
			gameBox.replayMode = true;
			gameBox.transform.SetParent (this.transform ,false);
			gameBox.transform.localScale = Vector3.one;
			gameBox.transform.SetAsFirstSibling ();
		}
		gameBox.LoadLevel (GameController.currentSave,true);
		_nextBtn.GetComponentInChildren<Text>().text = Localize.GetValue("replay_play");
	}

	/// <summary>
	/// gameBox is only set by OnShow, so OnShow must have run first.
	/// </summary>
	public void Refresh() {
		gameBox.Refresh ();
	}

	public void Next() {
		if (GameController.replay.isEnd) {
			PageReplayEnd page = UISceneManager.current.FindUIByName ("PageReplayEnd").GetComponent<PageReplayEnd> ();
			page.Set (GameController.currentStep,GameController.replayUserName);
			UISceneManager.current.ToPageAdditive ("PageReplayEnd");
		} else {
			GameRecord.Step step = GameController.replay.currentStep;
			// The step records a source position, so the piece standing there is found and its
			// block view moved; no piece there throws.
			var character = CharacterManager.FindByPosition (step.from);
			if (character == null) {
				throw new System.Exception ("Can not find character at "+step.from);
			}
			var blockView = gameBox.FindBlockView (character);
			blockView.Move (step.dir);
			GameController.NextStep ();
			// After the first move the button label turns from "replay_play" to "replay_next".
			_nextBtn.GetComponentInChildren<Text> ().text = Localize.GetValue ("replay_next");
		}
	}

	public void Pre() {
	}
}
