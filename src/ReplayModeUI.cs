/*
 * Sets a replay header: the title as given, and a source line made of localized "replay_from", two
 * dashes and the name.
 */
using UnityEngine;
using UnityEngine.UI;
using ULocalization;

public class ReplayModeUI : MonoBehaviour {
	[SerializeField]private Text _title;
	[SerializeField]private Text _from;

	public string title {
		set {
			_title.text = value;
		}
	}

	public string from {
		set {
			_from.text = Localize.GetValue ("replay_from")+"--"+value;
		}
	}
}
