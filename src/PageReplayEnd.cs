/*
 * Fills the replay end page with the step count, shown red through rich-text color tags, and a "
 * ---- from" line naming the player.
 */
using UnityEngine;
using UnityEngine.UI;
using ULocalization;

public class PageReplayEnd : MonoBehaviour {
	[SerializeField]private Text _text;
	[SerializeField]private Text _from;

	public void Set(int step,string from) {
		_text.text = Localize.GetValue ("replay_end_des",new object[]{"<color=#FF0000>"+step+"</color>"});
		_from.text = " ---- " + Localize.GetValue ("from") + " " + from;
	}
}
