/*
 * ScriptableObject base type whose virtual Play does nothing by default.
 */
using UnityEngine;

public class BaseAction : ScriptableObject 
{

	public BaseAction(){}
	
    /// <summary>
    /// Subclasses can override this to act on target.
    /// </summary>
    public virtual void Play(GameObject target) 
	{

	}
	
}
