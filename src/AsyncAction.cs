/*
 * A custom yield instruction that holds a coroutine only after Wait is called and until Pulse,
 * Cancel or Complete ends the wait. Complete stores a result in value and runs the registered
 * completion callbacks.
 */
using UnityEngine;
using System;

public class AsyncAction:CustomYieldInstruction {
    bool _completed;
    bool _waiting;
    bool _canceled;
    Action _onCompleted;

    public void Wait() {
        _waiting = true;
    }

    public void Pulse() {
        _waiting = false;
    }

    public override bool keepWaiting {
        get {
            return !_completed && _waiting && !_canceled;
        }
    }

    public void Cancel() {
        _canceled = true;
    }

    public bool canceled {
        get {
            return _canceled;
        }
    }

    /// <summary>
    /// A callback registered after completion runs at once.
    /// </summary>
    public void OnCompleted(Action onCompleted) {
        if (_completed) {
            onCompleted();
        }
        _onCompleted += onCompleted;
    }

    public void OffCompleted(Action onCompleted) {
        if (completed) {
            return;
        }
        _onCompleted -= onCompleted;
    }

    public object value { get; set; }

    public void Complete(object value) {
        Pulse();
        _completed = true;
        this.value = value;
        if (_onCompleted != null) {
            _onCompleted();
        }
    }

    public bool completed {
        get {
            return _completed;
        }
    }
}
