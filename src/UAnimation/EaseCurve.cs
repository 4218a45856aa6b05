/*
 * Holds ease curves authored as AnimationCurve assets and a name-keyed cache that hands out a
 * curve's Ease as a tween easing function. Also holds a one-shot timed action that fires once
 * until it is reset.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UAnimation
{
    [CreateAssetMenu(menuName = "EaseCurve")]
    public class EaseCurve : ScriptableObject
    {
        [SerializeField]
        public AnimationCurve curve = new AnimationCurve();

        public float Ease(float t)
        {
            return curve.Evaluate(t);
        }
    }

    public static class CustomEase
    {
        static Dictionary<string, EaseCurve> _curveMap = new Dictionary<string, EaseCurve>();

        /// <summary>
        /// The loader can be replaced; the default reads the curve asset from Resources by name.
        /// </summary>
        public static Func<string, EaseCurve> loader = Resources.Load<EaseCurve>;

        public static Tween.EaseFunction GetEaseFunc(string name)
        {

            if (!_curveMap.ContainsKey(name))
            {
                var curve = loader(name);
                if (curve != null)
                {
                    // Only found curves are cached, so a failed name eases linearly and is tried
                    // again on the next call.
                    _curveMap.Add(name, curve);
                }
                else
                {
                    Debug.LogErrorFormat("Can not find a curve named: {0} at path:{1} ", name, name + ".asset");
                    return Tween.EaseFunc.EaseLinear;
                }
            }

            // The returned delegate is bound to the cached asset, so later edits to its curve
            // reach every user.
            return _curveMap[name].Ease;
        }

    }


    public class TweenEvent
    {
        float _t;

        Action _action;

        bool _fired;

        public TweenEvent(float t, Action action)
        {
            this._t = t;
            this._action = action;
        }

        public void Reset()
        {
            _fired = false;
        }

        /// <summary>
        /// Returns true only on the call that actually ran the action; later calls return false
        /// until Reset.
        /// </summary>
        public bool Invoke()
        {
            if (_fired)
            {
                return false;
            }
            _fired = true;
            _action();
            return true;
        }

        public float time
        {
            get
            {
                return _t;
            }
        }

        public bool fired
        {
            get
            {
                return _fired;
            }
        }

    }

}
