/*
 * Blocks touches for a while via a static instance, set by whichever instance woke last. Turning
 * touchable off makes the Image a raycast target that catches input until the wait ends.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class TouchMask : MonoBehaviour {
	private static  TouchMask  _instance;
	void Awake() {
		_instance = this;
	}

	public void KeepUnTouchable(int duration) {
		StartCoroutine (_KeepUnTouchable (duration));
	}

	IEnumerator _KeepUnTouchable(float duration) {
		touchable = false;
		yield return new WaitForSeconds (duration);
		touchable = true;
	}

	public bool touchable {
		set {
			GetComponent<Image> ().raycastTarget = !value;
		}
	}

	public static TouchMask Instance {
		get {
			return _instance;
		}
	}
}
