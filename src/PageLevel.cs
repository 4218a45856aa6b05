/*
 * Slides the page left by its own width, or back to the origin, over one second with quadratic
 * ease-out.
 */
using UAnimation;
using UnityEngine;

public class PageLevel : MonoBehaviour
{
    public void Moveout()
    {
        var rtf = transform as RectTransform;
        Tween.Make(gameObject).MoveTo(new Vector3(-rtf.rect.width, 0, 0)).Duration(1).Ease(Tween.EaseFunc.EaseOutQuad).Go();
    }

    public void MoveIn()
    {
        Tween.Make(gameObject).MoveTo(new Vector3(0, 0, 0)).Duration(1).Ease(Tween.EaseFunc.EaseOutQuad).Go();
    }
}
