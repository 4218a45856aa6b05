/*
 * Fills one ranking row through write-only properties: "NO." plus the rank, the name filtered
 * through IllegalWordDetection with "*", and the score; isMe turns all three dark red, else black.
 */
using UnityEngine;
using UnityEngine.UI;

public class RankItem : MonoBehaviour {
	[SerializeField]private Text _no;
	[SerializeField]private Text _name;
	[SerializeField]private Text _score;

	public int rank {
		set {
			_no.text = "NO."+value.ToString();
		}
	}

	public string userName {
		set {
			_name.text = IllegalWordDetection.Filter (value,"*");
		}
	}

	public int score {
		set {
			_score.text = value.ToString ();
		}
	}

	public bool isMe {
		set {
			Color c = value ? new Color (180f / 255, 0, 0, 1) : Color.black;
			_name.color = c;
			_no.color = c;
			_score.color = c;
		}
	}
}
