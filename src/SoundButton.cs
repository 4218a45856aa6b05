/*
 * Toggles the global sound setting on click and shows the forbidden icon whenever sound is off;
 * Awake also sets the icon from the stored state.
 */
using UnityEngine;
using UnityEngine.UI;

public class SoundButton : MonoBehaviour {
	[SerializeField]private Image _forbidden;

	void Awake() {
		GetComponent<Button>().onClick.AddListener (() => {
			GameController.isSoundOn = !GameController.isSoundOn;
			_forbidden.gameObject.SetActive(!GameController.isSoundOn);
		});
		_forbidden.gameObject.SetActive (!GameController.isSoundOn);
	}
}
