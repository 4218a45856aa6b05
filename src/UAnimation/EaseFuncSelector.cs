/*
 * Picks the easing function for a serialized animation setting: either a public static method
 * named by an assembly/type/method string and bound by reflection, or the Ease member of a curve
 * object. A missing name, a missing method or a null curve falls back to linear easing.
 */
using System;
using UnityEngine;
using UAnimation;
using System.Reflection;
using System.Linq;

namespace UAnimation
{
    [Serializable]
    public class EaseFuncSelector
    {
        public bool codeImplements;
        public EaseCurve curve;

        public string funcLongName;

        static Assembly[] _assemblys;

        public static Assembly[] assemblys
        {
            get
            {
                if (_assemblys == null)
                {
                    _assemblys = AppDomain.CurrentDomain.GetAssemblies();
                }
                return _assemblys;
            }
        }

        public Tween.EaseFunction func
        {
            get
            {
                if (codeImplements)
                {
                    if (string.IsNullOrEmpty(funcLongName))
                    {
                        return Tween.EaseFunc.EaseLinear;
                    }
                    // The name needs three slash-separated parts. For example,
                    // "Game/Game.Eases/Bounce" gives assembly Game, type Game.Eases and method
                    // Bounce. First throws when no loaded assembly has that name.
                    var names = funcLongName.Split('/');
                    var asm = assemblys.Where(arg => arg.GetName().Name == names[0]).First();
                    var type = asm.GetType(names[1]);
                    var met = type.GetMethod(names[2], BindingFlags.Public | BindingFlags.Static);
                    if (met == null)
                    {
                        return Tween.EaseFunc.EaseLinear;
                    }
                    return (Tween.EaseFunction)Delegate.CreateDelegate(typeof(Tween.EaseFunction), met);
                }
                if (curve == null)
                {
                    return Tween.EaseFunc.EaseLinear;
                }
                return curve.Ease;
            }
        }

        public bool hasFunc
        {
            get
            {
                // Because && binds tighter than ||, a non-null curve reports true even when
                // codeImplements is set but no name is given.
                return codeImplements && !string.IsNullOrEmpty(funcLongName) || curve != null;
            }
        }
    }
}
