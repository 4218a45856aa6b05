/*
 * Action asset that passes toSceneName to SceneJumpManager.JumpTo. The GameObject it is played on
 * is not used.
 */
using System;
using UnityEngine;

[CreateAssetMenu(menuName = "Action/SceneJump")]
public class SceneJumpAction : BaseAction
{
    public string toSceneName;
    public override void Play(GameObject go)
    {
        SceneJumpManager.JumpTo(toSceneName);
    }
}
