/*
 * Fades a MaskableGraphic's alpha on the given object with the asset's timing settings. Existing
 * tweens are not cleared, and the start alpha applies immediately.
 */
using UnityEngine;
using UAnimation;

namespace UAnimation
{
    [CreateAssetMenu(menuName = "Animations/ColorFade")]
    public class TweenFadeAnimation : TweenAnimationBase
    {
        public float fromAlpha, toAlpha;

        public override void Play(GameObject go)
        {
            Tween.Make(go).AlphaTo(fromAlpha, toAlpha)
                .Delay(delay)
                .Duration(duration)
                .Mode(tweenMode)
                .IgnoreSystemTimeScale(ignoreTimeScale)
                .Ease(ease.func)
                .Go(onComplete);
        }
    }
}
