/*
 * Resizes the required BoxCollider2D to match this object's RectTransform size, in edit mode as
 * well.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(BoxCollider2D))]
[ExecuteInEditMode]
public class UIVisibleControl : MonoBehaviour
{
    IEnumerator Start()
    {
        var trans = (transform as RectTransform);
        // The wait of one frame lets layout set the rect before its size is read.
        yield return null;
        collider.size = trans.rect.size;
    }

    void OnTriggerEnter2D(Collider2D col)
    {
    }

    BoxCollider2D collider
    {
        get { return GetComponent<BoxCollider2D>(); }
    }
}
