/*
 * Editable animation asset holding shared timing and easing settings; subclasses override Play to
 * start a Tween on the given object.
 */
using UAnimation;
using UnityEngine;

namespace UAnimation
{
    [System.Obsolete]
    public class TweenAnimationBase : ScriptableObject
    {
        [Range(0f, 10f)]
        public float duration = 1;
        public float delay = 0;
        public EaseFuncSelector ease;
        public TweenMode tweenMode;
        public bool ignoreTimeScale = false;
        public System.Action onComplete;
        public virtual void Play(GameObject go)
        {

        }
    }
}
