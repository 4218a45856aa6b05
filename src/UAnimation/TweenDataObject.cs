/*
 * Asset wrapper around one TweenSerialized value, created from the asset menu.
 */
using UnityEngine;

namespace UAnimation
{
    [CreateAssetMenu(menuName = "TweenData")]
    public class TweenDataObject : ScriptableObject
    {
        public TweenSerialized tweenData = new TweenSerialized();
    }
}
