/*
 * Tween component that tweens the graphic colour of availableTarget to targetColor over time. It
 * uses the base class's ease and ignoreTimeScale settings, then calls onComplete.
 */
using UnityEngine;
using UnityEngine.UI;
namespace UAnimation
{
    [AddComponentMenu("Tween/TweenImageColorTo")]
    public class TweenImageColorTo : TweenBase
    {
        public Color targetColor = Color.white;

        public override void Play()
        {
            Tween.Make(availableTarget).GraphicColorTo(targetColor).Ease(availableEaseFunc).Duration(time).IgnoreSystemTimeScale(ignoreTimeScale).Go(onComplete);
        }
    }
}
