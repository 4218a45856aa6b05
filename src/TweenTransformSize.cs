/*
 * Component with empty Start and Update methods; it does nothing when attached.
 */
using UnityEngine;

public class TweenTransformSize : MonoBehaviour {


	void Start () {
		
	}
	
	void Update () {
	
	}
}
