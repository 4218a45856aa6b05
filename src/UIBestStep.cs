/*
 * On every enable, shows localized "best_step", a colon and GameController.bestStep.
 */
using UnityEngine;
using UnityEngine.UI;
using ULocalization;

public class UIBestStep : MonoBehaviour {

	void OnEnable () {
		GetComponent<Text> ().text = Localize.GetValue("best_step")+":"+GameController.bestStep;
	}
}
