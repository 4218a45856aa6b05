/*
 * Shows an intro before a replay: "replay_from" and the player's name over a 70% black backdrop.
 * After one second the text appears at four times scale and plays its tween. HideBG then waits one
 * second, fades the backdrop out over half a second while fading the text to clear, and
 * deactivates the object when done.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using ULocalization;
using UAnimation;

public class ReplayBeginAnim : MonoBehaviour {
	[SerializeField]private Text _des;

	public void Play() {
		_des.text = Localize.GetValue ("replay_from")+"\n"+GameController.replayUserName;
		gameObject.SetActive (true);
		StartCoroutine (_Play());
	}

	IEnumerator _Play() {
		GetComponent<Graphic>().color = new Color (0, 0, 0, 0.7f);
		_des.gameObject.SetActive (false);
		yield return new WaitForSeconds (1);
		_des.gameObject.SetActive (true);
		Color c = _des.color;
		// The text is forced fully opaque because HideBG's earlier run left its alpha at zero.
		c.a = 1;_des.color = c;
		_des.transform.localScale = new Vector3 (4, 4, 1);
		_des.GetComponent<TweenAnimationPlayer> ().Play (null);
		HideBG ();
	}

	void HideBG() {
		Tween.Make (gameObject)
			.GraphicColorTo(new Color(0, 0, 0, 0))
			.Duration(0.5f)
			.Delay(1)
			.OnStart(()=>{
				Color c = _des.color;
				c.a = 0;
				Tween.Make(_des.gameObject).ScaleTo(new Vector3(4,4,1)).GraphicColorTo(c).Duration(0.4f).Go();
			})
			.Go(()=>{
				gameObject.SetActive(false);
			});

	}
}
