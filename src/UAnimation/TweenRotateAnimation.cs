/*
 * Animation asset that immediately sets the GameObject's local rotation to the from Euler angles,
 * even before any delay. It then tweens toward to with the asset's duration, delay, mode and ease.
 */
using UnityEngine;
using UAnimation;
namespace UAnimation
{
	[CreateAssetMenu(menuName = "Animations/Rotate")]
	public class TweenRotateAnimation : TweenAnimationBase
	{
		public Vector3 from;
		public Vector3 to;

		public override void Play(GameObject go)
		{
			go.transform.localRotation = Quaternion.Euler(from);
			Tween.Make(go).Duration(duration).Delay(delay).RotateTo(to)
				.IgnoreSystemTimeScale(ignoreTimeScale).Mode(tweenMode).Ease(ease.func).Go(onComplete);
		}
	}
}
