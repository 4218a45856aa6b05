/*
 * Action asset that calls SceneJumpManager.Back and ignores the GameObject it is played on.
 */
using System;
using UnityEngine;

[CreateAssetMenu(menuName = "Action/SceneBack")]
public class SceneBackAction : BaseAction
{
    public override void Play(GameObject go)
    {
        SceneJumpManager.Back();
    }
}
