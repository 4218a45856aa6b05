/*
 * Builds and starts a UAnimation Tween on a target, using settings stored on this component and
 * optionally merged with a shared TweenDataObject. Each Play destroys the previous tween and makes
 * a new one. Duration, ease, delay, mode and time scale come from the prefer* properties.
 * Serialized action setups are replayed by calling named methods through reflection on the tween's
 * action objects, and timed events are scheduled. Inherited actions and events are applied before
 * the component's own. Named inherited events reach code only through handlers registered with
 * AddEventListener.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;
using UAnimation;

public class TweenPlayer : MonoBehaviour
{

	[SerializeField]
	private EaseFuncSelector _ease;

	[SerializeField]
	private float _delay;
	[SerializeField]
	private float _duration = 1;
	[SerializeField]
	private float _timeScale = 1;

	[SerializeField]
	private UAnimation.TweenMode _mode;

	/// <summary>
	/// A UnityEvent that fires when the tween reaches time.
	/// </summary>
	[Serializable]
	public class TweenEventSerialized
	{
		[SerializeField]
		private float _time;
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

        [SerializeField]
        UnityEvent _event;
        public void Invoke()
        {
            _event.Invoke();
        }
	}

	/// <summary>
	/// Names a tween action type by its assembly-qualified name, plus the method calls to apply to
	/// that action object.
	/// </summary>
	[Serializable]
	public class TweenActionSerialized
	{
		[SerializeField]
		private string _typename;

		[SerializeField]
		private List<TweenFunc> _funcs = new List<TweenFunc>();

		public int funcCount
		{
			get
			{
				return _funcs.Count;
			}
		}

		public void RemoveFunc(TweenFunc func)
		{
			_funcs.Remove(func);
		}

		public void AddFunc(TweenFunc func)
		{
			_funcs.Add(func);
		}

		public TweenFunc GetFunc(int index)
		{
			return _funcs[index];
		}

		public Type type
		{
			get
			{
				if (_typename == null)
				{
					return null;
				}
				return Type.GetType(_typename);
			}
			// Setting the type discards all stored calls, because they name methods of the
			// previous type.
			set
			{
				_typename = value.AssemblyQualifiedName;
				_funcs.Clear();
			}
		}
	}

	[SerializeField]
	private bool _ignoreSystemTimeScale;

	[SerializeField]
	private Transform _coordiateSpace;

	[SerializeField]
	private List<TweenActionSerialized> _actions = new List<TweenActionSerialized>();

	[SerializeField]
	private List<TweenEventSerialized> _events = new List<TweenEventSerialized>();

	[SerializeField]
	private bool _autoPlay;

	/// <summary>
	/// Handlers keyed by event name. They are called for inherited TweenEventSenders whose
	/// eventName matches; names with no handler are ignored.
	/// </summary>
	private Dictionary<string, Action<UAnimation.TweenEventSender>> _eventHandlers = new Dictionary<string, Action<TweenEventSender>>();

	[Serializable]
	public class TweenFunc
	{
		[SerializeField]
		private string _funcName;

		[SerializeField]
		private List<FuncParam> _params = new List<FuncParam>();

		/// <summary>
		/// Finds the method on obj's type by name and by the runtime types of the stored values,
		/// then calls it with those values. Example: a stored float 2 and a Vector3 look up
		/// _funcName(float, Vector3).
		/// </summary>
		public void InvokeAt(object obj)
		{
			Type objType = obj.GetType();

			Type[] paramType = (from arg in _params
								select arg.type).ToArray();
			MethodInfo m = objType.GetMethod(_funcName, paramType);

			var paramValues = _params.Select(arg => arg.value).ToArray();
			m.Invoke(obj, paramValues);
		}

		/// <summary>
		/// Records the method name and one default-constructed value per parameter. InvokeAt later
		/// recovers the parameter types from those values.
		/// </summary>
		public void Set(MethodInfo method)
		{
			_funcName = method.Name;
			ParameterInfo[] methodParamInfo = method.GetParameters();
			_params.Clear();
			foreach (var item in methodParamInfo)
			{
				FuncParam fp = new FuncParam();
				fp.value = Activator.CreateInstance(item.ParameterType);
				_params.Add(fp);
			}
		}

		public bool isValid
		{
			get
			{
				return !string.IsNullOrEmpty(_funcName);
			}
		}

		public string funcName
		{
			get
			{
				return _funcName;
			}
		}

		public int paramsCount
		{
			get
			{
				return _params.Count;
			}
		}

		public FuncParam GetParam(int index)
		{
			return _params[index];
		}
	}

	/// <summary>
	/// Holds a boxed argument and stores it as a type name plus text. Primitives use ToString and
	/// their static Parse; other types use JsonUtility.
	/// </summary>
	[Serializable]
	public class FuncParam : ISerializationCallbackReceiver
	{
		[SerializeField]
		private string _typename;
		[SerializeField]
		private string _json;

		public void OnAfterDeserialize()
		{

			// Example: a float 1.5 is stored with its assembly-qualified type name and the text
			// "1.5", and comes back through float.Parse("1.5").
			Type type = Type.GetType(_typename);
			if (type == null)
			{
				Debug.LogError("Can not get type by name:" + _typename);
				return;
			}
			if (type.IsPrimitive)
			{
				var m = type.GetMethod("Parse", BindingFlags.Static | BindingFlags.Public, null, new Type[] { typeof(string) }, null);
				value = m.Invoke(null, new object[] { _json });
			}
			else
			{
				value = UnityEngine.JsonUtility.FromJson(_json, type);
			}
		}

		public void OnBeforeSerialize()
		{
			// A null value clears the type name and leaves _json as it was.
			if (value == null)
			{
				_typename = string.Empty;
				return;
			}
			_typename = value.GetType().AssemblyQualifiedName;
			if (value.GetType().IsPrimitive)
			{
				_json = value.ToString();
			}
			else
			{
				_json = UnityEngine.JsonUtility.ToJson(value);
			}
		}

		public object value { get; set; }

		public Type type
		{
			get
			{
				if (value == null)
				{
					return null;
				}
				return value.GetType();
			}
		}
	}

	void Start()
	{
		if(_autoPlay)
		{
			this.Play();
		}
	}

	public void Play()
	{
		Play(false);
	}

	public void PlayInverse()
	{
		Play(true);
	}

	[SerializeField]
	private TweenDataObject _tweenInheritedData;

	[SerializeField]
	private GameObject _target;

	/// <summary>
	/// When inherited data is present, its mode always overrides _mode.
	/// </summary>
	public TweenMode preferTweenMode
	{
		get
		{
			if (_tweenInheritedData != null)
			{
				return _tweenInheritedData.tweenData.tweenMode;
			}
			return _mode;
		}
	}

	/// <summary>
	/// A local duration of 0 defers to the inherited duration; any other value overrides it.
	/// Example: local 0 with inherited 0.5 gives 0.5, and local 2 gives 2.
	/// </summary>
	public float preferDuration
	{
		get
		{
			if (hasInheritedTweenData && _duration == 0)
			{
				return _tweenInheritedData.tweenData.duration;
			}
			return _duration;
		}
	}

	/// <summary>
	/// The local ease is used unless inherited data exists and the local selector has no function.
	/// </summary>
	private UAnimation.Tween.EaseFunction preferEaseFunc
	{
		get
		{
			if (hasInheritedTweenData && !_ease.hasFunc)
			{
				return _tweenInheritedData.tweenData.easeFunction;
			}
			return _ease.func;
		}
	}

	/// <summary>
	/// Delays add. Example: local 0.2 with inherited 0.3 starts after 0.5.
	/// </summary>
	public float preferDelay
	{
		get
		{
			if (hasInheritedTweenData)
			{
				return _delay + _tweenInheritedData.tweenData.delay;
			}
			return _delay;
		}
	}

	public float delay
	{
		get
		{
			return _delay;
		}
		set
		{
			_delay = value;
		}
	}

	/// <summary>
	/// Time scales multiply. Example: local 2 with inherited 0.5 gives 1.
	/// </summary>
	public float preferTimeScale
	{
		get
		{
			if (hasInheritedTweenData)
			{
				return _timeScale * _tweenInheritedData.tweenData.timeScale;
			}
			return _timeScale;
		}
	}

	/// <summary>
	/// When no target is set, falls back to this GameObject and stores it in _target.
	/// </summary>
	private void Play(bool inverse)
	{
		if (_target == null)
		{
			_target = this.gameObject;
		}

		// A player keeps only one tween, so the previous one is destroyed before the next is
		// built.
		if (_tween)
		{
			GameObject.Destroy(_tween);
		}

		Tween tw = Tween.Make(_target).Duration(preferDuration).Ease(preferEaseFunc).Delay(preferDelay).Mode(preferTweenMode);
		tw.IgnoreSystemTimeScale(_ignoreSystemTimeScale).TimeScale(preferTimeScale);
		if (_coordiateSpace)
		{
			tw.SetMatrixSpace(_coordiateSpace);
		}

		if (hasInheritedTweenData)
		{
			// tw.GetAction(type) returns the action object that each stored call is invoked on.
			for (int i = 0; i < _tweenInheritedData.tweenData.actionCount; i++)
			{
				var action = _tweenInheritedData.tweenData.GetAction(i);
				var ac = tw.GetAction(action.type);
				for (int j = 0; j < action.funcCount; j++)
				{
					var func = action.GetFunc(j);
					func.InvokeAt(ac);
				}
			}

			for (int i = 0; i < _tweenInheritedData.tweenData.eventSenderCount; i++)
			{
				var evtSender = _tweenInheritedData.tweenData.GetEventSender(i);
				// The handler is looked up when the event fires, so handlers added after Play
				// still receive it.
				Action func = () => {
					if (_eventHandlers.ContainsKey(evtSender.eventName))
					{
						_eventHandlers[evtSender.eventName](evtSender);
					}
				};
				tw.AddEvent(evtSender.time, func);
			}
		}

		foreach (var action in _actions)
		{
			var ac = tw.GetAction(action.type);
			for (int i = 0; i < action.funcCount; i++)
			{
				var func = action.GetFunc(i);
				func.InvokeAt(ac);
			}
		}

		for (int i = 0; i < _events.Count; i++)
		{
			var evt = _events[i];
            // evt is declared inside the loop, so each closure captures its own event rather than
            // the last one.
            Action func = () => { evt.Invoke(); };
            tw.AddEvent(evt.time, func);
		}
		if (inverse)
		{
			// Inverse playback starts from the end of the tween.
			tw.currentTime = _duration;
			tw.GoInverse();
		}
		else
		{
			tw.Go();
		}
		_tween = tw;
	}

	public bool hasInheritedTweenData
	{
		get
		{
			return (_tweenInheritedData != null);
		}
	}

	private UAnimation.Tween _tween;

	public float duration
	{
		get
		{
			return _duration;
		}
		set
		{
			_duration = value;
		}
	}

	public int actionCount
	{
		get
		{
			return _actions.Count;
		}
	}
	public bool RemoveAction(TweenActionSerialized ac)
	{
		return _actions.Remove(ac);
	}

	public TweenActionSerialized GetAction(int index)
	{
		return _actions[index];
	}

	public void AddAction(TweenActionSerialized action)
	{
		_actions.Add(action);
	}

	public int eventCount
	{
		get
		{
			return _events.Count;
		}
	}

	/// <summary>
	/// Allows one handler per name: Dictionary.Add throws on a repeated eventName.
	/// </summary>
	public void AddEventListener(string eventName, Action<UAnimation.TweenEventSender> action)
	{
		_eventHandlers.Add(eventName, action);
	}

	public bool RemoveEvent(TweenEventSerialized evt)
	{
		return _events.Remove(evt);
	}

	public void AddEvent(TweenEventSerialized evt)
	{
        _events.Add(evt);
	}

	public TweenEventSerialized GetEvent(int index)
	{
		return _events[index];
	}
}
