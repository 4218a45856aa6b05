/*
 * The handle passed to scene-change hooks and yielded by the jump coroutine. Wait holds it and
 * Pulse releases it. Cancel both releases it and marks it canceled, so the coroutine stops at its
 * next check. progress holds the latest load fraction.
 */
using UnityEngine;

public class SceneJumpOp : CustomYieldInstruction {
    bool _isWaiting;
    bool _isCanceled;
    string _from;
    string _to;
    public SceneJumpOp(string from, string to) {
        _from = from;
        _to = to;
    }

    public float progress { get; set; }

    public override bool keepWaiting {
        get {
            return _isWaiting;
        }
    }

    public string from {
        get {
            return _from;
        }
    }

    public string to {
        get {
            return _to;
        }
    }

    public void Wait() {
        _isWaiting = true;
    }

    public void Pulse() {
        _isWaiting = false;
    }

    public void Cancel() {
        _isCanceled = true;
        _isWaiting = false;
    }

    public bool IsCanceled {
        get {
            return _isCanceled;
        }
    }
}
