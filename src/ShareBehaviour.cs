/*
 * Shares the game to social platforms through the ShareSDK component on the same object. Invites
 * send text with the free version's download link; Weibo and Twitter get it as is, while WeChat
 * and Facebook get a web-page card. Level shares hide the end page, capture the screen, wait one
 * second behind a loading view, then build per-platform content with CreateLevelContent that
 * points at the captured file. ShareToAll posts to several platforms at once, whereas the
 * single-platform methods open the share editor, except for WeChat, which posts directly.
 */
using UnityEngine;
using System.Collections;

public class ShareBehaviour : MonoBehaviour {
	/// <summary>
	/// Looked up on every access, so the ShareSDK component must sit on this same object.
	/// </summary>
	public cn.sharesdk.unity3d.ShareSDK shareSDK {
		get {
			return GetComponent<cn.sharesdk.unity3d.ShareSDK>();
		}
	}	

	#region ShareImage

	[ContextMenu("EnsureThumbPath")]
	string EnsureThumbPath() {
		string thumbPath = persistentPath + "/share_icon.png";
		if (System.IO.File.Exists (thumbPath)) {
			return thumbPath;
		} else {
			TextAsset asset = Resources.Load<TextAsset> ("share_icon");
			System.IO.File.WriteAllBytes (thumbPath, asset.bytes);
			return thumbPath;
		}
	}

	private cn.sharesdk.unity3d.ShareContent CreateCommonInviteFriend() {
		cn.sharesdk.unity3d.ShareContent content = new cn.sharesdk.unity3d.ShareContent ();
		// The localized invite text is followed by "==>" and the download link, sent as plain
		// text.
		string text = ULocalization.Localize.GetValue ("share_invite_friend_weibo")+"==>"+GameController.FREE_VERSION_DOWNLOAD_URL;
		content.SetText (text);
		content.SetShareType (cn.sharesdk.unity3d.ContentType.Text);
		return content;
	}

	/// <summary>
	/// Builds on the common invite, turning it into a web-page card with the download link, a
	/// localized description and title, and the stored icon as thumbnail.
	/// </summary>
	private cn.sharesdk.unity3d.ShareContent CreateWechatInviteFriend() {
		cn.sharesdk.unity3d.ShareContent content = CreateCommonInviteFriend ();
		string thumbPath = EnsureThumbPath ();
		string des = ULocalization.Localize.GetValue ("share_invite_friend_des");
		content.SetUrl (GameController.FREE_VERSION_DOWNLOAD_URL);
		content.SetUrlDescription(des);
		content.SetImagePath (thumbPath);
		content.SetShareType (cn.sharesdk.unity3d.ContentType.WebPage);
		content.SetTitle (ULocalization.Localize.GetValue("share_invite_friend_title"));
		return content;
	}

	private cn.sharesdk.unity3d.ShareContent CreateFBInviteFriend() {
		cn.sharesdk.unity3d.ShareContent content = CreateCommonInviteFriend ();
		content.SetUrl (GameController.FREE_VERSION_DOWNLOAD_URL);
		content.SetShareType (cn.sharesdk.unity3d.ContentType.WebPage);
		return content;
	}

	/// <summary>
	/// Waits for the end of the frame so the finished image is on screen before ReadPixels copies
	/// it at full screen size.
	/// </summary>
	System.Collections.IEnumerator TakeScreenShot() {
		yield return new WaitForEndOfFrame ();
		int width = Screen.width;
		int height = Screen.height;
		var tex = new Texture2D (width, height, TextureFormat.RGB24, false);
		tex.ReadPixels (new Rect(0, 0, width, height), 0, 0);
		tex.Apply ();
		byte[] bytes = tex.EncodeToJPG ();
		System.IO.File.WriteAllBytes (persistentPath + "/screenshot.png", bytes);
	}

	#endregion

	public void InviteFriends() {
		// The Chinese version invites through Weibo, WeChat and WeChat Moments; every other
		// version through Twitter and Facebook.
		if (Boot.IsChineseVersion) {
			shareSDK.ShareContent (cn.sharesdk.unity3d.PlatformType.SinaWeibo, CreateCommonInviteFriend ());
			shareSDK.ShareContent (cn.sharesdk.unity3d.PlatformType.WeChat, CreateWechatInviteFriend ());
			shareSDK.ShareContent (cn.sharesdk.unity3d.PlatformType.WeChatMoments, CreateWechatInviteFriend ());
		} else {
			shareSDK.ShareContent (cn.sharesdk.unity3d.PlatformType.Twitter, CreateCommonInviteFriend ());
			shareSDK.ShareContent (cn.sharesdk.unity3d.PlatformType.Facebook, CreateFBInviteFriend ());
		}
	}

	public void ShareToAll(int step,string levelName,bool passed) {
		StartCoroutine (_ShareToAll (step,levelName,passed));
	}

	/// <summary>
	/// Hides the end page for one rendered frame so it is left out of the capture, then shows it
	/// again.
	/// </summary>
	System.Collections.IEnumerator _ShareToAll(int step,string levelName,bool passed) {
		var endPage = UISceneManager.current.FindUIByName ("PageEnd").gameObject;
		endPage.SetActive (false);
		yield return new WaitForEndOfFrame (); 
		// Deleting the old file first keeps the next step from picking up an earlier screenshot.
		if (System.IO.File.Exists(screenShotPath)) {
			System.IO.File.Delete (screenShotPath);
		}
		ScreenCapture.CaptureScreenshot (saveScreenshotPath);
		endPage.SetActive (true);
		LoadingView.Show ();
		// The one-second wait behind the loading view gives the capture time to be written before
		// content points at screenShotPath.
		yield return new WaitForSeconds (1);
		LoadingView.Hide ();

		// A passed level goes to all five platforms; an unfinished one goes only to Weibo and
		// WeChat in the Chinese version, or to Twitter and Facebook otherwise.
		if (passed) {
			shareSDK.ShareContent (cn.sharesdk.unity3d.PlatformType.SinaWeibo, CreateLevelContent(cn.sharesdk.unity3d.PlatformType.SinaWeibo,step,levelName,passed,true));
			shareSDK.ShareContent (cn.sharesdk.unity3d.PlatformType.Twitter, CreateLevelContent(cn.sharesdk.unity3d.PlatformType.Twitter,step,levelName,passed,true));
			shareSDK.ShareContent (cn.sharesdk.unity3d.PlatformType.Facebook, CreateLevelContent(cn.sharesdk.unity3d.PlatformType.Facebook,step,levelName,passed,true));
			shareSDK.ShareContent (cn.sharesdk.unity3d.PlatformType.WeChat, CreateLevelContent(cn.sharesdk.unity3d.PlatformType.WeChat,step,levelName,passed,true));
			shareSDK.ShareContent (cn.sharesdk.unity3d.PlatformType.WeChatMoments, CreateLevelContent(cn.sharesdk.unity3d.PlatformType.WeChatMoments,step,levelName,passed,true));
		} else if (Boot.IsChineseVersion) {
			shareSDK.ShareContent (cn.sharesdk.unity3d.PlatformType.SinaWeibo, CreateLevelContent(cn.sharesdk.unity3d.PlatformType.SinaWeibo,step,levelName,passed,true));
			shareSDK.ShareContent (cn.sharesdk.unity3d.PlatformType.WeChat, CreateLevelContent(cn.sharesdk.unity3d.PlatformType.WeChat,step,levelName,passed,true));
		} else {
			shareSDK.ShareContent (cn.sharesdk.unity3d.PlatformType.Twitter, CreateLevelContent(cn.sharesdk.unity3d.PlatformType.Twitter,step,levelName,passed,true));
			shareSDK.ShareContent (cn.sharesdk.unity3d.PlatformType.Facebook, CreateLevelContent(cn.sharesdk.unity3d.PlatformType.Facebook,step,levelName,passed,true));
		}
	}

	public void ShareToSina(int step,string levelName) {
		// Stopping other coroutines first means that on repeated taps, only the latest share keeps
		// running.
		StopAllCoroutines ();
		StartCoroutine (_ShareImage (cn.sharesdk.unity3d.PlatformType.SinaWeibo,step,levelName));
	}

	public void ShareToTwitter (int step,string levelName) {
		StopAllCoroutines ();
		StartCoroutine (_ShareImage (cn.sharesdk.unity3d.PlatformType.Twitter,step,levelName));
	}

	public void ShareToFacebook (int step,string levelName) {
		StopAllCoroutines ();
		StartCoroutine (_ShareImage (cn.sharesdk.unity3d.PlatformType.Facebook,step,levelName));
	}

	public void ShareToWechat (int step,string levelName) {
		StopAllCoroutines ();
		StartCoroutine (_ShareImage (cn.sharesdk.unity3d.PlatformType.WeChat,step,levelName));
	}

	public void ShareToWechatMoment(int step,string levelName) {
		StopAllCoroutines ();
		StartCoroutine (_ShareImage (cn.sharesdk.unity3d.PlatformType.WeChatMoments,step,levelName));
	}

	private static string persistentPath {
		get {
			return Application.persistentDataPath;
		}
	}

	/// <summary>
	/// For example, WeChat with passed true gets a web-page card whose URL description and text are
	/// "share_wechat_des" filled with step and levelName, and whose title is "share_wechat_title";
	/// Twitter gets an image share whose text is "share_des" plus "==&gt;" and the link.
	/// </summary>
	private cn.sharesdk.unity3d.ShareContent CreateLevelContent(cn.sharesdk.unity3d.PlatformType plat, int step, string levelName,bool passed=true,bool onkey=false) {
		cn.sharesdk.unity3d.ShareContent content = new cn.sharesdk.unity3d.ShareContent ();

		// An unpassed level uses the invite description, and its post text becomes
		// "share_des_doing" with only the level name.
		string desKey = passed ? "share_wechat_des" : "share_invite_friend_des";
		string des = ULocalization.Localize.GetValue(desKey,new object[]{step,levelName});
		// Both WeChat targets share a web-page card with the screenshot; every other platform
		// shares the screenshot as a plain image.
		if (plat == cn.sharesdk.unity3d.PlatformType.WeChat || plat == cn.sharesdk.unity3d.PlatformType.WeChatMoments) {
			content.SetUrl(GameController.FREE_VERSION_DOWNLOAD_URL);
			content.SetUrlDescription (des);
			content.SetShareType(cn.sharesdk.unity3d.ContentType.WebPage);
			content.SetImagePath (screenShotPath);
		} else {
			content.SetImagePath (screenShotPath);
			content.SetShareType (cn.sharesdk.unity3d.ContentType.Image);
		}
		if (plat == cn.sharesdk.unity3d.PlatformType.WeChat) {
			content.SetText (des);
		} else {
			string contentText = string.Empty;
			if (passed) {
				contentText = ULocalization.Localize.GetValue ("share_des",new object[]{step,levelName});
			} else {
				contentText = ULocalization.Localize.GetValue ("share_des_doing",new object[]{levelName});
			}
			content.SetText (contentText+"==>"+GameController.FREE_VERSION_DOWNLOAD_URL);
		}

		// Only WeChat gets the separate localized title; WeChat Moments reuses the description as
		// its title, and other platforms get none.
		if (plat == cn.sharesdk.unity3d.PlatformType.WeChat) {
			content.SetTitle (ULocalization.Localize.GetValue ("share_wechat_title", new object[] { levelName }));
		} else if (plat == cn.sharesdk.unity3d.PlatformType.WeChatMoments) {
			content.SetTitle (des);
		}
		return content;
	}

	private string screenShotPath {
		get {
			return persistentPath + "/screenshot.png";
		}
	}

	/// <summary>
	/// Relative name passed to ScreenCapture; it must land at the same file screenShotPath reads.
	/// </summary>
	private string  saveScreenshotPath {
		get {
			return "screenshot.png";
		}
	}

	System.Collections.IEnumerator _ShareImage(cn.sharesdk.unity3d.PlatformType plat,int step,string levelName) {
		var endPage = UISceneManager.current.FindUIByName ("PageEnd").gameObject;
		endPage.SetActive (false);
		yield return new WaitForEndOfFrame (); 
		if (System.IO.File.Exists(screenShotPath)) {
			System.IO.File.Delete (screenShotPath);
		}
		ScreenCapture.CaptureScreenshot (saveScreenshotPath);
		endPage.SetActive (true);
		LoadingView.Show ();
		yield return new WaitForSeconds (1);
		LoadingView.Hide ();
		var content = CreateLevelContent(plat,step,levelName);
		// WeChat targets post at once; other platforms open ShareSDK's editor, and Facebook's
		// prefilled text is cleared before it opens.
		if (plat == cn.sharesdk.unity3d.PlatformType.WeChat || plat == cn.sharesdk.unity3d.PlatformType.WeChatMoments) {
			shareSDK.ShareContent(plat,content);
		} else {
			if (plat == cn.sharesdk.unity3d.PlatformType.Facebook) {
				content.SetText (string.Empty);
			}
			shareSDK.ShowShareContentEditor (plat,content);
		}
	}
}
