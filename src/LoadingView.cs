/*
 * A spinner overlay used as a static singleton. Awake records the instance and hides it, Show and
 * Hide toggle it, and each enable starts a coroutine that turns the icon 180 degrees per second.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class LoadingView : MonoBehaviour
{
	[SerializeField]
	Transform _icon;

	static LoadingView _instance;
	// Use this for initialization
	void Awake () 
	{
		_instance = this;
		Hide();
	}

	void OnEnable()
	{
		StartCoroutine(_Loop());
	}

	IEnumerator _Loop()
	{
		float angle = 0;
		while(true)
		{
			_icon.localRotation = Quaternion.Euler(0,0,angle);

			angle += 180 * Time.deltaTime;
			yield return null;
		}
	}

	public static LoadingView Instance
	{
		get
		{
			return _instance;
		}
	}

	public static void Show()
	{
		Instance.gameObject.SetActive(true);
	}

	public static void Hide()
	{
		Instance.gameObject.SetActive(false);
	}


	
}
