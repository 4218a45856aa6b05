/*
 * Component exposing ClearTweens, which removes all tweens from a GameObject through
 * Tween.RemoveAllAnimations. A null argument targets this component's own GameObject.
 */
using UnityEngine;

namespace UAnimation
{
    public class TweenStaticFunctions : MonoBehaviour
    {

        public void ClearTweens(GameObject go)
        {
            if (go == null)
            {
                go = this.gameObject;
            }
            Tween.RemoveAllAnimations(go);
        }

    }

}
