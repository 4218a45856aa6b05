/*
 * Plays a list of animation assets together on one object. The bunch's onComplete is attached only
 * to the entry whose delay plus duration ends last, so it fires once when everything should be
 * finished.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace UAnimation
{
    [System.Serializable]
    public class TweenAnimationBunch
    {
        [SerializeField]
        private List<TweenAnimationBase> _animations = new List<TweenAnimationBase>();

        public UnityEvent onComplete;

        public void Play(GameObject go)
        {
            TweenAnimationBase last = null;
            float endTime = 0;
            for (var i = 0; i < _animations.Count; i++)
            {
                // Because of >=, ties go to the later entry. Delays/durations of 0.5/1 and 1/0.5
                // both end at 1.5, so the second is chosen.
                if (_animations[i].delay + _animations[i].duration >= endTime)
                {
                    endTime = _animations[i].delay + _animations[i].duration;
                    last = _animations[i];
                }
            }

            if (last != null && onComplete != null)
            {
                // Set just before Play so the chosen entry hands the callback to its tween.
                last.onComplete = () =>
                {
                    onComplete.Invoke();
                };
            }

            for (var i = 0; i < _animations.Count; i++)
            {
                _animations[i].Play(go);
                // Play has handed the callback to its tween; clear it so the shared asset keeps none.
                _animations[i].onComplete = null;
            }
        }
    }
}
