/*
 * Sends a click to one share platform chosen in the inspector. The click reads the current save's
 * merged step count and title and passes them to the matching ShareBehaviour method. That
 * behaviour is found again in the parent hierarchy on each access, so one must exist above this
 * button.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShareCommonButton : MonoBehaviour {
	public enum PlatformType {
		Sina,
		Wechat,
		WechatMoment,
		Twitter,
		Facebook,
	}

	public PlatformType  type;

	void Awake() {
		GetComponent<Button> ().onClick.AddListener (  () => {
			// Step count and title are read at click time, so the share reflects the save current
			// at that moment.
			int step = GameController.currentSave.record.mergedStepCount;
			string levelName = GameController.currentSave.title;
			if (type == PlatformType.Sina) {
				shareBehaviour.ShareToSina(step,levelName);
			} else if (type == PlatformType.Twitter) {
				shareBehaviour.ShareToTwitter(step,levelName);
			} else if (type == PlatformType.Facebook) {
				shareBehaviour.ShareToFacebook(step,levelName);
			} else if (type == PlatformType.Wechat) {
				shareBehaviour.ShareToWechat(step,levelName);
			} else if (type == PlatformType.WechatMoment) {
				shareBehaviour.ShareToWechatMoment(step,levelName);
			}
		});
	}

	public ShareBehaviour shareBehaviour {
		get {
			return GetComponentInParent<ShareBehaviour> ();
		}
	}
}
