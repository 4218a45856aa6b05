/*
 * Animation asset that tweens the GameObject's scale from from to to with the asset's duration,
 * delay, ease and ignoreTimeScale flag, then calls onComplete.
 */
using UnityEngine;
using UAnimation;
namespace UAnimation
{
	[CreateAssetMenu(menuName = "Animations/Scale")]
	public class TweenScaleAnimation : TweenAnimationBase
	{
		public Vector3 from;
		public Vector3 to;

		public override void Play(GameObject go)
		{
			Tween.Make(go).ScaleTo(from, to).Duration(duration).Delay(delay).
				IgnoreSystemTimeScale(ignoreTimeScale).
				Ease(ease.func).Go(onComplete);
		}
	}

}
