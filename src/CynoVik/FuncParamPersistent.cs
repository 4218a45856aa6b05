/*
 * Persists one method argument of any type as its assembly-qualified type name plus a text form.
 * Primitives go through ToString and the type's static Parse, strings are kept as-is, and
 * UnityEngine.Object subclasses are stored as an object reference. Other types go through
 * JsonUtility. Unity's serialization callbacks convert between the live value and these fields.
 */
using System;
using UnityEngine;

namespace CynoVik {
    /// <summary>
    /// 对应一个方法参数，其值可被持久化
    /// </summary>
    [System.Serializable]
    public class FuncParamPersistent: ISerializationCallbackReceiver {
        [SerializeField] string _typename;
        [SerializeField] string _json;

        /// <summary>
        /// 当类型是UnityObject的子类时使用，因为Object不受JsonUtiltiy保存
        /// </summary>
        [SerializeField] UnityEngine.Object _refValue;

        public object value { get; set; }

        public System.Type type {
            get {
                return TypeInternalUtil.GetType(_typename);
            }
            // Setting the type resets value to that type's default, so the type must be set before
            // the value.
            set {
                _typename = value.AssemblyQualifiedName;
                this.value = TypeInternalUtil.GetDefaultValue(value);
            }
        }

        public void OnAfterDeserialize() {
            var t = this.type;
            if (t == null) {
                return;
            }
            if (t.IsPrimitive) {
                // Looks up the primitive's public static Parse(string), e.g. int.Parse turns "42"
                // back into 42. A missing method or a failed parse falls back to the type default.
                var m = t.GetMethod("Parse", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static, null /*Binder*/, new System.Type[] { typeof(string) }, null);
                try {
                    this.value = m.Invoke(null, new object[] { _json });
                } catch (Exception) {
                    this.value = TypeInternalUtil.GetDefaultValue(t);
                }

            } else if (t == typeof(string)) {
                this.value = _json;
            } else if (t.IsSubclassOf(typeof(UnityEngine.Object))) {
                this.value = _refValue;
            } else {
                this.value = JsonUtility.FromJson(_json, t);
            }
        }

        public void OnBeforeSerialize() {
            var t = this.type;
            if (t == null) {
                Debug.LogWarning("type is null");
                _json = null;
                return;
            }
            // A null primitive is first replaced by its default, so int writes "0".
            if (t.IsPrimitive) {
                if (value == null) {
                    value = TypeInternalUtil.GetDefaultValue(t);
                }
                _json = value.ToString();
            } else if (t.IsSubclassOf(typeof(UnityEngine.Object))) {
                _refValue = (UnityEngine.Object)value;
            } else if (t == typeof(string)) {
                _json = (string)value;
            } else {
                _json = JsonUtility.ToJson(value);
            }
        }
    }
}
