/*
 * Runs named actions on a GameObject and tracks the current state action. Act finds the entry by
 * ID. For a Status entry it fires the previous status entry's OnDeactive event, records the new ID
 * and fires the new entry's OnActive event; Event entries skip this switch. In both cases the
 * entry's own calls then run: first the serialized reflection calls in FunctionGroupPersistent,
 * then callbacks added at runtime. AddListener and RemoveListener attach runtime callbacks to an
 * entry's OnActive or OnDeactive event, and AddActionListener and RemoveActionListener attach them
 * to the entry itself.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace CynoVik
{
	public class Actor : MonoBehaviour
	{
		[System.Serializable]
		public class ActionEntry
		{
			[SerializeField]
			private string _actionID;
			//待调用的方法，这个方法能储存在prefab里面。
			[SerializeField]
			private FunctionGroupPersistent _persistentCalls;

			//动作类型，Event类型的不会做互斥操作
			[SerializeField]
			private ActionType _type;

			//自定义的事件集
			[SerializeField]
			private List<ActionEvent> _events;

			//不能储存在prefab里面的方法，需要在Start里面绑定
			public event UnityEngine.Events.UnityAction onCall;

			/// <summary>
			/// Persistent calls run before the runtime onCall subscribers.
			/// </summary>
			public void Invoke()
			{
				_persistentCalls.Invoke();
				if(onCall != null)
				{
					onCall();
				}
			}

			public string actionID
			{
				get
				{
					return _actionID;
				}
			}

			public ActionType type
			{
				get
				{
					return _type;
				}
			}

			public ActionEvent GetEvent(ActionEventType type)
			{
				for (int i = 0; i < _events.Count; i++)
				{
					if (_events[i].type == type)
					{
						return _events[i];
					}
				}
				return null;
			}

			/// <summary>
			/// Returns the existing event of this type, or appends a new one. This method therefore
			/// never adds a second event of a type it can already find.
			/// </summary>
			public ActionEvent EnsureEvent(ActionEventType type)
			{
				var e = GetEvent(type);
				if (e == null)
				{
					e = new ActionEvent(type);
					_events.Add(e);
				}
				return e;
			}
		}

		[System.Serializable]
		public class ActionEvent
		{

			[SerializeField]
			private ActionEventType _eventType;

			[SerializeField]
			private FunctionGroupPersistent _persistentCalls;

			public ActionEvent(ActionEventType type)
			{
				_eventType = type;
			}

			public event UnityEngine.Events.UnityAction onCall;

			public ActionEventType type
			{
				get
				{
					return _eventType;
				}
			}

			/// <summary>
			/// An ActionEvent made through the constructor has no group until this getter creates
			/// one. Invoke skips the null group.
			/// </summary>
			public FunctionGroupPersistent persistentCalls
			{
				get
				{
					if (_persistentCalls == null)
					{
						_persistentCalls = new FunctionGroupPersistent();
					}
					return _persistentCalls;
				}
			}

			public void Invoke()
			{
				if (_persistentCalls != null)
				{
					_persistentCalls.Invoke();
				}
				if (onCall != null)
				{
					onCall();
				}
			}
		}

		public enum ActionType
		{
			Status,
			Event
		}

		public enum ActionEventType
		{
			OnActive,
			OnDeactive
		}

		/// <summary>
		/// ID of the last Status action that ran; Event actions never change it. It starts null, so
		/// the first Status switch normally finds no previous entry to deactivate.
		/// </summary>
		private string _actionID;

		[SerializeField]
		List<ActionEntry> _actions = new List<ActionEntry>();

		void OnDestroy()
		{
			_actions.Clear();
		}

		/// <summary>
		/// Example: with Status entries "idle" and "run", Act("idle") then Act("run") fires idle's
		/// OnDeactive, sets actionID to "run", fires run's OnActive, then runs run's own calls.
		/// Acting the same Status ID twice deactivates it and then activates it again.
		/// </summary>
		public void Act(string actionID)
		{
			var a = FindActionEntry(actionID);
			if (a == null)
			{
				Debug.LogError("Unknow actionID:" + actionID);
				return;
			}

			if (a.type == ActionType.Status)
			{
				// The old entry is deactivated before _actionID changes, so OnDeactive handlers
				// still read the old ID through actionID.
				var oa = FindActionEntry(_actionID);
				if (oa != null)
				{
					var e = oa.GetEvent(ActionEventType.OnDeactive);
					if (e != null)
					{
						e.Invoke();
					}
				}
				_actionID = actionID;

				var ne = a.GetEvent(ActionEventType.OnActive);

				if (ne != null)
				{
					ne.Invoke();
				}
			}

			a.Invoke();
		}

		/// <summary>
		/// The first entry with an equal ID wins. Returns null when none matches.
		/// </summary>
		ActionEntry FindActionEntry(string actionID)
		{
			for (int i = 0; i < _actions.Count; i++)
			{
				if (_actions[i].actionID == actionID)
				{
					return _actions[i];
				}
			}
			return null;
		}

		public bool ContainsAction(string actionID)
		{
			for (int i = 0; i < _actions.Count; i++)
			{
				if (_actions[i].actionID == actionID)
				{
					return true;
				}
			}
			return false;
		}

		public string actionID
		{
			get
			{
				return _actionID;
			}
		}

		/// <summary>
		/// Creates the event of that type on the entry if needed, so listeners can attach to events
		/// that were never set up in the editor.
		/// </summary>
		public void AddListener(string actionID, ActionEventType type, UnityEngine.Events.UnityAction lis)
		{
			var ac = FindActionEntry(actionID);
			if (ac == null)
			{
				Debug.LogErrorFormat("Can not find action by id = {0}", actionID);
				return;
			}
			var e = ac.EnsureEvent(type);
			e.onCall += lis;
		}

		/// <summary>
		/// Unlike AddListener, this does not create the event. A missing event is logged and
		/// nothing else happens.
		/// </summary>
		public void RemoveListener(string actionID, ActionEventType type, UnityEngine.Events.UnityAction lis)
		{
			var ac = FindActionEntry(actionID);
			if (ac == null)
			{
				Debug.LogErrorFormat("Can not find action by id = {0}", actionID);
				return;
			}
			var e = ac.GetEvent(type);
			if (e == null)
			{
				Debug.LogErrorFormat("Can not find action, id = {0}, type = {1}", actionID, type);
				return;
			}
			e.onCall -= lis;
		}

		/// <summary>
		/// Subscribes to the entry itself, so lis runs on every Act of this ID, after the
		/// persistent calls.
		/// </summary>
		public void AddActionListener(string actionID, UnityEngine.Events.UnityAction lis)
		{
			var ac = FindActionEntry(actionID);
			if (ac == null)
			{
				Debug.LogException(new System.Exception("Can not find action by id = " + actionID), this.gameObject);
				return;
			}
			ac.onCall += lis;
		}

		public void RemoveActionListener(string actionID, UnityEngine.Events.UnityAction lis)
		{
			var ac = FindActionEntry(actionID);
			if (ac == null)
			{
				Debug.LogException(new System.Exception("Can not find action by id = " + actionID), this.gameObject);
				return;
			}
			ac.onCall -= lis;
		}
	}

	//可持久化Call函数组

	[System.Serializable]
	public class FunctionGroupPersistent
	{
		[SerializeField]
		List<FunctionPersistent> _actions = new List<FunctionPersistent>();

		/// <summary>
		/// Runs the stored calls in list order.
		/// </summary>
		public void Invoke()
		{
			for (int i = 0; i < _actions.Count; i++)
			{
				_actions[i].Invoke();
			}
		}

		public int Count
		{
			get
			{
				return _actions.Count;
			}
		}

		public void Add(FunctionPersistent func)
		{
			_actions.Add(func);
		}

		public void Clear()
		{
			_actions.Clear();
		}

		public FunctionPersistent Get(int index)
		{
			return _actions[index];
		}
	}

	//可持久化Call函数
	[System.Serializable]
	public class FunctionPersistent
	{
		[SerializeField]
		UnityEngine.Object _target;

		[SerializeField]
		string _funcName;

		[SerializeField]
		List<FuncParamPersistent> _paramsPersistent;

		object[] _paramsRaw;

		System.Type[] _paramsType;

		/// <summary>
		/// Argument values and types come from _paramsPersistent on the first call and are cached
		/// for all later calls.
		/// </summary>
		public void Invoke()
		{
			if (_paramsRaw == null)
			{
				_paramsRaw = (from arg in _paramsPersistent
							  select arg.value).ToArray();
				_paramsType = (from arg in _paramsPersistent select arg.type).ToArray();
			}

			try
			{
				// The method is found by name and exact parameter types on the target's runtime
				// type. Any failure, including a method that is not found, ends in an exception
				// that is logged here and not rethrown.
				var m = _target.GetType().GetMethod(_funcName, _paramsType);
				m.Invoke(_target, _paramsRaw);
			}
			catch (System.Exception exp)
			{
				Debug.LogException(exp);
				Debug.LogError("Invoke method failed:" + _funcName);
			}
		}
	}
}
