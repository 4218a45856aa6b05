/*
 * One entry in the level list, set through properties and raising onClick on tap. It shows a
 * localized, zero-padded level number, a title, and a best score whose zero value swaps in the
 * locked icon. isLock greys the entry, hides the best text and disables the button.
 */
using UnityEngine;
using UnityEngine.UI;
using ULocalization;

public class UILevelEntry : MonoBehaviour {
	public Sprite imageLock;
	public Sprite imageUnlock;
	[SerializeField] private Image  _icon;
	[SerializeField] private Text _title;
	[SerializeField] private Text _best;
	[SerializeField] private Text _level;

	private int _levelNumber;

	/// <summary>
	/// Checked for null on each tap, so an entry with no handler ignores clicks.
	/// </summary>
	public System.Action onClick;

	void Awake() {
		GetComponent<Button> ().onClick.AddListener (()=>{
			if (onClick != null) {
				onClick();
			}
		});
	}

	public int level {
		get {
			return _levelNumber;
		}
		set {
			// Shown one-based and padded to three digits: level 0 shows "001", level 41 shows
			// "042".
			_level.text = Localize.GetValue ("level_index", (value + 1).ToString ("000"));
			_levelNumber = value;
		}
	}

	public string title {
		set {
			_title.text =value;
		}
	}

	public bool isLock {
		set {
			// Locking shows the "Image/Lock" child, greys the title and icon to half brightness,
			// and turns the button off; unlocking restores the brown title and white icon.
			transform.Find ("Image/Lock").gameObject.SetActive (value);
			if (value) {
				_title.color = new Color (83f/255, 83f/255, 83f/255, 1);
			} else {
				_title.color = new Color (137f/255, 89f/255, 17f/255, 1);
			}
			GetComponent<Button> ().interactable = !value;
			_best.gameObject.SetActive (!value);
			_icon.color = value ? new Color (0.5f, 0.5f, 0.5f, 1):Color.white;
		}
	}

	public int best {
		set {
			string bestStr = Localize.GetValue ("best_step");
			_best.text = Localize.GetValue ("best_step")+": "+ value;
			// A best of zero is taken as unplayed and shows imageLock.
			_icon.sprite = value == 0 ? imageLock : imageUnlock;
		}
	}
}
