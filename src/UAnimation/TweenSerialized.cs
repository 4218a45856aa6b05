/*
 * Stores a tween setup that a TweenPlayer layers under its own settings when it has inherited
 * data. Its action setups reuse TweenPlayer.TweenActionSerialized and are applied before the
 * player's own actions. Its TweenEventSenders carry only a time and a name; the player routes each
 * one to the handler registered under that name. The getters are read-only, and the lists change
 * only through the Add and Remove methods.
 */
using UnityEngine;
using System.Collections.Generic;
using UAnimation;
namespace UAnimation
{
    [System.Serializable]
    public class TweenSerialized
    {
        [SerializeField]
        private EaseFuncSelector _ease;

        /// <summary>
        /// Added to the player's own delay.
        /// </summary>
        [SerializeField]
        private float _delay;

        [SerializeField]
        private TweenMode _mode;

        /// <summary>
        /// Defaults to 1. A TweenPlayer uses this only when its own duration is 0.
        /// </summary>
        [SerializeField]
        private float _duration = 1;
        /// <summary>
        /// Multiplied with the player's own time scale.
        /// </summary>
        [SerializeField]
        private float _timeScale = 1;

        [SerializeField]
        private List<TweenPlayer.TweenActionSerialized> _actions = new List<TweenPlayer.TweenActionSerialized>();
        [SerializeField]
        private List<TweenEventSender> _events = new List<TweenEventSender>();

        public int actionCount
        {
            get
            {
                return _actions.Count;
            }
        }

        public TweenMode tweenMode
        {
            get
            {
                return _mode;
            }
        }

        public float duration
        {
            get
            {
                return _duration;
            }
        }

        public float delay
        {
            get
            {
                return _delay;
            }
        }

        public float timeScale
        {
            get
            {
                return _timeScale;
            }
        }

        public Tween.EaseFunction easeFunction
        {
            get
            {
                return _ease.func;
            }
        }

        public bool RemoveAction(TweenPlayer.TweenActionSerialized ac)
        {
            return _actions.Remove(ac);
        }

        public TweenPlayer.TweenActionSerialized GetAction(int index)
        {
            return _actions[index];
        }

        public void AddAction(TweenPlayer.TweenActionSerialized action)
        {
            _actions.Add(action);
        }


        public int eventSenderCount
        {
            get
            {
                return _events.Count;
            }
        }

        public bool RemoveEventSender(TweenEventSender evt)
        {
            return _events.Remove(evt);
        }

        public void AddEventSender(TweenEventSender evt)
        {
            _events.Add(evt);
        }

        public TweenEventSender GetEventSender(int index)
        {
            return _events[index];
        }
    }

    /// <summary>
    /// A named marker at a time in the tween. It runs no code itself; it only triggers the handler
    /// a TweenPlayer has registered under eventName.
    /// </summary>
    [System.Serializable]
    public class TweenEventSender
    {
        [SerializeField]
        private float _time;
        [SerializeField]
        private string _eventName;

        public string eventName
        {
            get
            {
                return _eventName;
            }
        }

        public float time
        {
            get
            {
                return _time;
            }
            set
            {
                _time = value;
            }
        }
    }
}
