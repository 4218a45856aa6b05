/*
 * Declares a component that holds only a private recording flag.
 */
using UnityEngine;

public class RecordButton : MonoBehaviour {
	private bool _isRecording;
}
