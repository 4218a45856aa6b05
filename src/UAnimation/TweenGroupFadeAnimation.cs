/*
 * Fades a CanvasGroup on the object, adding one if missing. The group takes fromAlpha at once, and
 * chain order is free because settings are read at Go.
 */
using UnityEngine;
using UAnimation;

namespace UAnimation
{
    [CreateAssetMenu(menuName = "Animations/GroupFade")]
    public class TweenGroupFadeAnimation : TweenAnimationBase
    {
        public float fromAlpha, toAlpha;

        public override void Play(GameObject go)
        {
            Tween.Make(go)
                .Duration(duration)
            .IgnoreSystemTimeScale(ignoreTimeScale)
            .Delay(delay)
            .GroupAlphaTo(fromAlpha, toAlpha)
            .Mode(tweenMode)
            .Ease(ease.func)
            .Go(onComplete);

        }
    }
}
