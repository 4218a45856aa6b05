/*
 * Shows only the share buttons that match the build: the Chinese list in the Chinese version, the
 * other list otherwise. Start then deactivates the board, so it starts hidden.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShareBoard : MonoBehaviour {

	public Button[] chineseVersion;
	public Button[] otherVersion;
	public RectTransform buttons;
	public Text des;

	void Start() {
		bool isChineseVersion = Boot.IsChineseVersion;
		foreach (var btn in chineseVersion) {
			btn.gameObject.SetActive (isChineseVersion);
		}
		foreach (var btn in otherVersion) {
			btn.gameObject.SetActive (!isChineseVersion);
		}
		gameObject.SetActive (false);
	}

	public void Show() {
	}
	
}
