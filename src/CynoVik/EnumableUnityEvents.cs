/*
 * An event table keyed by the names of an enum's values. Each entry pairs a value's name with a
 * persisted function group and a runtime delegate. The generic collection finds entries by
 * comparing the value's ToString with the stored name. EnsureEntry creates a missing entry and
 * InvokeEvent fires one. The non-generic base keeps the enum Type for code that has no T.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace CynoVik {
	[System.Serializable]
	public class EnumableUnityEventsBase {
		Type _enumType;
		internal EnumableUnityEventsBase(Type enumType) {
			_enumType = enumType;
		}
		public Type enumType {
			get {
				return _enumType;
			}
		}
	}

	[System.Serializable]
	public class EnumableUnityEventEntry {
		[SerializeField] string _enumName;
		[SerializeField] FunctionGroupPersistent _evt;

		/// <summary>
		/// Only the name is stored, so renaming an enum member detaches it from its persisted
		/// entry.
		/// </summary>
		public EnumableUnityEventEntry(Enum enumValue) {
			_enumName = enumValue.ToString();
		}
		public string enumName {
			get {
				return _enumName;
			}
		}

		UnityAction _runtimeListeners;

		/// <summary>
		/// Created lazily; Invoke skips the persisted group when it was never created.
		/// </summary>
		FunctionGroupPersistent evt {
			get {
				if (_evt == null) {
					_evt = new FunctionGroupPersistent();
				}
				return _evt;
			}
		}

		public void Invoke() {
			if (_evt != null) {
				_evt.Invoke();
			}
			if (_runtimeListeners != null) {
				_runtimeListeners();
			}
		}

		public void AddListener(UnityAction action) {
			_runtimeListeners += action;
		}

		public void RemoveListener(UnityAction action) {
			_runtimeListeners -= action;
		}
	}

	[System.Serializable]
	public class EnumableUnityEvents<T>: EnumableUnityEventsBase, ISerializationCallbackReceiver where T: struct, IConvertible {
		[SerializeField] protected List<EnumableUnityEventEntry> _entrys = new List<EnumableUnityEventEntry>();
		public EnumableUnityEvents(): base(typeof(T)) {
		}

		public void OnAfterDeserialize() {
		}

		public void OnBeforeSerialize() {

		}

		public void Clear() {
			_entrys.Clear();
		}

		public int eventCount {
			get {
				return _entrys.Count;
			}
		}

		public bool Contains(T type) {
			for (int i = 0; i < _entrys.Count; i++) {
				if (_entrys[i].enumName == type.ToString()) {
					return true;
				}
			}
			return false;
		}

		public EnumableUnityEventEntry GetEntry(T eventType) {
			for (int i = 0; i < _entrys.Count; i++) {
				if (_entrys[i].enumName == eventType.ToString()) {
					return _entrys[i];
				}
			}
			return null;
		}

		public EnumableUnityEventEntry EnsureEntry(T eventType) {
			var entry = GetEntry(eventType);
			if (entry == null) {
				// Boxes the value as Enum for the entry constructor, which keeps only its name.
				entry = new EnumableUnityEventEntry((Enum)Convert.ChangeType(eventType, typeof(Enum)));
				_entrys.Add(entry);
			}
			return entry;
		}

		/// <summary>
		/// Logs a warning and does nothing when no entry exists for the value.
		/// </summary>
		public void InvokeEvent(T type) {
			var evt = GetEntry(type);
			if (evt == null) {
				Debug.LogWarning("Can not find event by type = " + type);
				return;
			}
			evt.Invoke();
		}
	}
}
