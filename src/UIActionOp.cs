/*
 * A yield instruction that a coroutine waits on between Wait and Pulse; Cancel ends the wait and
 * leaves isCanceled true.
 */
using UnityEngine;

public class UIActionOp : CustomYieldInstruction
{
    bool _waiting;
    bool _canceled;

    public void Wait() { _waiting = true; }

    public void Pulse() { _waiting = false; }

    public override bool keepWaiting { get { return _waiting; } }


    public void Cancel() { _canceled = true; _waiting = false; }

    public bool isCanceled { get { return _canceled; } }
}
