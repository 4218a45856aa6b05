/*
 * Shared UI page types: direction, page visibility metadata and layering options.
 */
using System;
using UnityEngine;

public enum Direction
{
    Up,
    Down,
    Left,
    Right
}

public struct UIPageMeta
{
    public String pageUrl;
    public bool visible;
}

public enum UIShowOpition
{
    KeepLayer,//保持层级不变
    Top //移动到顶层
}
