/*
 * Hidden in replay mode; ToReplay loads the replay of the current save index and switches to
 * PageReplay.
 */
using UnityEngine;

public class ToReplayButton : MonoBehaviour {
	void Awake() {
		if (GameController.isReplayMode) {
			gameObject.SetActive (false);
		} else {
			gameObject.SetActive (true);
		}
	}

	public void ToReplay() {
		GameController.LoadReplay (GameController.currentSaveIndex);
		UISceneManager.current.ToPage ("PageReplay");
	}
}
