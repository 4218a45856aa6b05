/*
 * Invokes evt once, delay seconds of scaled time after Execute is called. Each call to Execute
 * starts its own independent coroutine wait.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DelayExecute : MonoBehaviour
{

    public float delay;
    public UnityEngine.Events.UnityEvent evt = new UnityEngine.Events.UnityEvent();

    public void Execute()
    {
        StartCoroutine(_Execute());
    }

    IEnumerator _Execute()
    {
        yield return new WaitForSeconds(delay);
        evt.Invoke();
    }  
}
