/*
 * Animates the camera's Twirl effect. Play sweeps its angle from 0 to 360 degrees over one second,
 * and PlayBack sweeps it from 360 back to 0. The effect is off from Start, is switched on only for
 * a sweep, and is switched off when the sweep ends.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;
using CA;
using UAnimation;

public class CameraAnim : MonoBehaviour {
    void Start () {
        var twirl = GetComponent<Twirl>();
        twirl.enabled = false;
    }

    public void Play()
    {
        var twirl = GetComponent<Twirl>();
        twirl.enabled = true;

        // The tween drives a value from 0 to 1, which is scaled to degrees; for example, 0.25
        // gives 90.
        Tween.Make(this.gameObject).ValueTo(0, 1, progress =>
        {
            twirl.angle = progress * 360;
        }).Duration(1f)
        .Go(()=>
        {
            twirl.enabled = false;
        })  ;

    }

    public void PlayBack()
    {
        var twirl = GetComponent<Twirl>();
        twirl.enabled = true;

        Tween.Make(this.gameObject).ValueTo(1, 0, progress =>
        {
            twirl.angle = progress * 360;
        }).Duration(1f)
        .Go(() =>
        {
            twirl.enabled = false;
        });

    }
}
