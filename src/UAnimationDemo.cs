/*
 * Component holding a Tween field, an Action and a time scale; it has no methods.
 */
using UnityEngine;
using UAnimation;
public class UAnimationDemo : MonoBehaviour {

    UAnimation.Tween _t;
    public System.Action onAc;
    public float timescale = 1;
   
}
