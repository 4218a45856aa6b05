/*
 * Action asset that calls Back on the current UISceneManager and ignores the target GameObject.
 */
using System;
using UnityEngine;

[CreateAssetMenu(menuName = "Action/PageBack")]
public class UIPageBackAction : BaseAction
{
	public override void Play(GameObject target)
	{
        UISceneManager.current.Back();
    }
}
