/*
 * Drives the remove-ads purchase page, a dialog with buy, restore and owned buttons that mirror
 * the store state of the "removead" product. Awake wires the page's onShow and the two button
 * clicks to IAPHelper. While the page is enabled it listens for IAPHelper.onInitlized, so the
 * buttons update when the store finishes starting. OnShow either shows both buttons as loading or
 * refreshes them at once, then pops the dialog in with a scale tween.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using ULocalization;
using UnityEngine.Purchasing;
using UAnimation;

public class PageNoAD : MonoBehaviour {
	public GameObject dialog;

	public Button goButton;
	public Button recoverButton;
	public Button ownedButton;

	void Awake() {
		GetComponent<UIPage>().onShow.AddListener(()=>{
			OnShow ();
		});
		goButton.onClick.AddListener (()=>{
			IAPHelper.Instance.LaunchProduct("removead");
		});
		recoverButton.onClick.AddListener (()=>{
			IAPHelper.Instance.Recover();
		});
	}

	/// <summary>
	/// The subscription lives only while the object is enabled and is removed in OnDisable, so a
	/// disabled page never reacts to the store.
	/// </summary>
	void OnEnable() {
		IAPHelper.onInitlized += OnInitlized;
	}

	/// <summary>
	/// A missing product keeps both buttons in the loading state; a product with a receipt hides
	/// them and shows the owned button; otherwise both become clickable.
	/// </summary>
	void OnInitlized() {
		Product p = IAPHelper.Instance.FindProduct ("removead");
		var text = goButton.transform.Find ("Text").GetComponent<Text> ();
		if (p == null) {
			MakeButtonPending (goButton);
			MakeButtonPending (recoverButton);
			ownedButton.gameObject.SetActive (false);
		} else {
			ownedButton.gameObject.SetActive (p.hasReceipt);
			if (p.hasReceipt) {
				goButton.gameObject.SetActive (false);
				recoverButton.gameObject.SetActive (false);
			} else {
				MakeButtonNormal (goButton);
				MakeButtonNormal (recoverButton);
			}
			// The buy label becomes the localized "remove_ad" text plus the store's localized
			// price on a second line.
			text.text = Localize.GetValue ("remove_ad")+"\n"+p.metadata.localizedPriceString;
		}

	}

	void OnDisable() {
		IAPHelper.onInitlized -= OnInitlized;
	}

	/// <summary>
	/// Greys and disables the button, swaps its label for the loading icon and spins that icon 360
	/// degrees on a one-second loop.
	/// </summary>
	void MakeButtonPending(Button btn) {
		btn.GetComponent<UIEffect> ().enableGrey = true;
		btn.interactable = false;
		btn.transform.Find ("Text").gameObject.SetActive (false);
		btn.transform.Find ("LoadingIcon").gameObject.SetActive (true);
		Tween.Make(btn.transform.Find("LoadingIcon").gameObject, true)
			.Mode(TweenMode.Loop)
			.RotateTo(Vector3.zero, new Vector3(0, 0, 360))
			.Duration(1)
			.Go();
	}

	void MakeButtonNormal(Button btn) {
		btn.GetComponent<UIEffect> ().enableGrey = false;
		btn.interactable = true;
		btn.transform.Find ("Text").gameObject.SetActive (true);
		btn.transform.Find ("LoadingIcon").gameObject.SetActive (false);
	}

	void OnShow() {
		bool isReady = IAPHelper.Instance.isAvailable;
		if (!isReady) {
			MakeButtonPending (goButton);
			MakeButtonPending (recoverButton);
			ownedButton.gameObject.SetActive (false);
		} else {
			OnInitlized ();
		}

		// The dialog starts at zero scale and grows to full size over half a second along the
		// "curve_scale" ease.
		dialog.transform.localScale = Vector3.zero;
		Tween.Make (dialog, true)
			.ScaleTo (new Vector3 (1, 1, 1))
			.Duration (0.5f)
			.Ease (CustomEase.GetEaseFunc ("curve_scale"))
			.Go ();
	}
}
