/*
 * Relays each pointer click on this object to whatever callback is assigned to onClick, and does
 * nothing when none is assigned.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public  class Clickable:MonoBehaviour,IPointerClickHandler
{
    public Action onClick;
    public void OnPointerClick(PointerEventData eventData)
    {
        if (onClick != null)
        {
            onClick();
        }
    }
}
