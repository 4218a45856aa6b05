/*
 * Action asset that asks the current UISceneManager to show toPageName in the chosen page mode.
 * The target GameObject is not used.
 */
using System;
using UnityEngine;

[CreateAssetMenu(menuName = "Action/PageShow")]
public class UIPageShowAction : BaseAction
{
    public string toPageName;
    public UIScene.PageMode mode;

    public override void Play(GameObject go)
    {
        UISceneManager.current.ToPage(toPageName, mode);
    }
}
