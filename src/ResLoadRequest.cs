/*
 * A waitable operation that also holds an asset object and a callback, which InvokeOnCompleted
 * runs only when set.
 */
using UnityEngine;
using System;

public class ResLoadRequest : UIActionOp
{
    UnityEngine.Object _asset;

    public Action onCompleted;

    public UnityEngine.Object asset
    {
        get { return _asset; }
        set { _asset = value; }
    }

    public void InvokeOnCompleted()
    {
        if (onCompleted != null)
        {
            onCompleted();
        }
    }
}
