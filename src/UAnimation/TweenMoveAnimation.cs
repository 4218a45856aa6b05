/*
 * Animation asset that moves a GameObject between two points. Each point is either an absolute
 * local position or an offset from the object's local position at the moment Play is called.
 */
using UnityEngine;
namespace UAnimation
{
    [CreateAssetMenu(menuName ="Animations/Move")]
    public class TweenMoveAnimation : TweenAnimationBase
    {
        public Vector3 from;
        public Vector3 to;

        public RelativeMode fromMode = RelativeMode.Absoultely;
        public RelativeMode toMode = RelativeMode.Absoultely;
        public override void Play(GameObject go )
        {
            // Both ends are worked out before the tween starts. Example: at localPosition (1,0,0),
            // a Relative from of (0,1,0) gives (1,1,0), while an Absoultely to of (5,0,0) stays
            // (5,0,0). A mode matching neither branch leaves that end at Vector3.zero.
            Vector3 f = Vector3.zero;
            Vector3 t = Vector3.zero;
            if(fromMode == RelativeMode.Relative)
            {
                f = go.transform.localPosition + from;
            }else if(fromMode == RelativeMode.Absoultely)
            {
                f = from;
            }

            if(toMode == RelativeMode.Relative)
            {
                t = go.transform.localPosition + to;
            }else if(toMode == RelativeMode.Absoultely)
            {
                t = to;
            }

            Tween.Make(go).Duration(duration).Delay(delay).IgnoreSystemTimeScale(ignoreTimeScale).Ease(ease.func).MoveTo(f, t).Go(onComplete);
        }
    }
}
