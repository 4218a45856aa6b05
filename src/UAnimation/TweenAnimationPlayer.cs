/*
 * Plays named animation bunches on its own GameObject. Unity cannot serialize a Dictionary, so the
 * name-to-bunch map is copied into two parallel hidden lists before serialization and rebuilt from
 * them afterwards. Play replaces every running Tween on the object, while AddPlay starts a bunch
 * alongside existing ones. With _autoPlay set, the default animation plays on Start.
 */
using System.Collections.Generic;
using UnityEngine;
using UAnimation;
using UnityEngine.Events;

namespace UAnimation
{
    public class TweenAnimationPlayer : MonoBehaviour, ISerializationCallbackReceiver
    {
        [SerializeField]
        private bool _autoPlay = false;
        [SerializeField]
        private string _defaultAnimation;

        [SerializeField, HideInInspector]
        private List<string> _keys = new List<string>();

        [SerializeField, HideInInspector]
        private List<TweenAnimationBunch> _bunches = new List<TweenAnimationBunch>();

        Dictionary<string, TweenAnimationBunch> _animations = new Dictionary<string, TweenAnimationBunch>();

        private void Start()
        {
            if (_autoPlay)
            {
                Play(_defaultAnimation);
            }
        }

        /// <summary>
        /// 播放动画
        /// </summary>
        public void Play(string name)
        {
            // Removes every Tween component on the object, including ones not started by this
            // player, without running their completion callbacks.
            Tween.RemoveAllAnimations(this.gameObject);
            AddPlay(name);
        }

        /// <summary>
        /// 叠加播放
        /// </summary>
        public void AddPlay(string name)
        {
            // An empty name falls back to the default animation.
            if (string.IsNullOrEmpty(name))
            {
                name = _defaultAnimation;
            }
            if (!_animations.ContainsKey(name))
            {
                Debug.LogError("No animation existed : " + name);
                return;
            }
            _animations[name].Play(this.gameObject);
        }

        /// <summary>
        /// 删除动画
        /// </summary>
        public void RemoveAllAnimations()
        {
            Tween.RemoveAllAnimations(this.gameObject);
        }

        public void AddOnCompleteEvent(string animationName, UnityAction action)
        {
            // Throws KeyNotFoundException for an unknown name.
            _animations[animationName].onComplete.AddListener(action);
        }

        public void OnBeforeSerialize()
        {
            _keys.Clear();
            _bunches.Clear();
            foreach (var key in _animations.Keys)
            {
                _keys.Add(key);
                _bunches.Add(_animations[key]);
            }
        }

        /// <summary>
        /// Index i of _keys pairs with index i of _bunches. Add throws if a key repeats.
        /// </summary>
        public void OnAfterDeserialize()
        {
            _animations.Clear();
            for (var i = 0; i < _keys.Count; i++)
            {
                _animations.Add(_keys[i], _bunches[i]);
            }
        }
    }
}
