/*
 * Base component for animations configured in the inspector. It resolves the target, falling back
 * to its own GameObject, and the ease function; subclasses override Play.
 */
using UAnimation;
using UnityEngine;

namespace UAnimation
{
    public class TweenBase : MonoBehaviour
    {
        [Tooltip("动画作用的目标物体，如果不设置，则默认为脚本绑定的物体")]
        public GameObject target;
        [Tooltip("动画持续时间")]
        public float time = 0.5f;
        [Tooltip("动画速度曲线")]
        public EaseFuncSelector ease = new EaseFuncSelector();
        public System.Action onComplete;
        public bool ignoreTimeScale = false;
        public GameObject availableTarget
        {
            get
            {
                if (target == null)
                {
                    return this.gameObject;
                }
                return target;
            }
        }

        public Tween.EaseFunction availableEaseFunc
        {
            get
            {
                // Resolved anew on every read, which repeats the reflection lookup for code-named
                // eases.
                return ease.func;
            }
        }

        public virtual void Play()
        {

        }
    }
}
