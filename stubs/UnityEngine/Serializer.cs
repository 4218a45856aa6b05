// Stand-in for Unity's serialization of component fields (engine not available here): default values for
// serialized fields and the field copy that Instantiate makes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class Serializer
    {
        const int MaxDepth = 7;
        static readonly HashSet<Type> s_Roots = new HashSet<Type> { typeof(object), typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(ScriptableObject), typeof(Transform), typeof(ValueType) };
        static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

        internal static FieldInfo[] SerializedFields(Type type)
        {
            FieldInfo[] result;
            if (s_Fields.TryGetValue(type, out result)) return result;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && !s_Roots.Contains(t); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && IsSerializable(f.FieldType))
                        list.Add(f);
            return s_Fields[type] = list.ToArray();
        }

        static bool IsSerializableClass(Type t)
        {
            return (t.IsClass || (t.IsValueType && !t.IsPrimitive && !t.IsEnum)) && !t.IsAbstract && t.IsSerializable && !typeof(Delegate).IsAssignableFrom(t)
                && !(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>));
        }
        static Type ElementType(Type t)
        {
            if (t.IsArray) return t.GetElementType();
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return t.GetGenericArguments()[0];
            return null;
        }
        static bool IsSerializable(Type t)
        {
            var e = ElementType(t);
            if (e != null) return ElementType(e) == null && IsSerializable(e);
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || IsSerializableClass(t);
        }

        static object DefaultFor(Type t, int depth)
        {
            if (t == typeof(string)) return "";
            if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
            if (ElementType(t) != null) return Activator.CreateInstance(t);
            if (t.IsClass && !typeof(Object).IsAssignableFrom(t) && IsSerializableClass(t) && depth < MaxDepth && t.GetConstructor(Type.EmptyTypes) != null)
            {
                var v = Activator.CreateInstance(t);
                FillFields(v, depth + 1);
                return v;
            }
            return null;
        }

        internal static void FillDefaults(object target) { FillFields(target, 0); }
        static void FillFields(object target, int depth)
        {
            foreach (var f in SerializedFields(target.GetType()))
            {
                var v = f.GetValue(target);
                if (v == null)
                {
                    v = DefaultFor(f.FieldType, depth);
                    if (v != null) f.SetValue(target, v);
                }
                else if (f.FieldType.IsClass && !(v is string) && !(v is Object) && ElementType(f.FieldType) == null && depth < MaxDepth)
                    FillFields(v, depth + 1);
            }
        }

        // ---- Instantiate ----
        internal static GameObject CloneHierarchy(GameObject src, Dictionary<Object, Object> map)
        {
            var pairs = new List<KeyValuePair<Component, Component>>();
            var clone = CloneObjects(src, map, pairs);
            foreach (var p in pairs) CopyFields(p.Key, p.Value, map, 0);
            return clone;
        }

        static GameObject CloneObjects(GameObject src, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var go = new GameObject(src.name);
            go.m_ActiveSelf = src.m_ActiveSelf;
            go.layer = src.layer;
            go.hideFlags = src.hideFlags;
            map[src] = go;
            if (src.transform is RectTransform) go.AddComponent<RectTransform>();
            go.transform.CopyValues(src.transform);
            map[src.transform] = go.transform;
            foreach (var c in src.m_Components)
            {
                if (c is Transform) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType());
                go.AttachComponent(copy);
                if (c is Behaviour b) ((Behaviour)copy).SetEnabledSilently(b.enabled);
                map[c] = copy;
                pairs.Add(new KeyValuePair<Component, Component>(c, copy));
            }
            foreach (Transform child in src.transform)
            {
                var cc = CloneObjects(child.gameObject, map, pairs);
                cc.m_Scene?.roots.Remove(cc);
                cc.m_Scene = null;
                cc.transform.m_Parent = go.transform;
                go.transform.m_Children.Add(cc.transform);
            }
            return go;
        }

        internal static ScriptableObject CloneScriptable(ScriptableObject so)
        {
            var copy = (ScriptableObject)Activator.CreateInstance(so.GetType());
            CopyFields(so, copy, new Dictionary<Object, Object>(), 0);
            copy.name = so.name + "(Clone)";
            return copy;
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            if (src is ISerializationCallbackReceiver r) r.OnBeforeSerialize();
            foreach (var f in SerializedFields(src.GetType()))
                f.SetValue(dst, CopyValue(f.GetValue(src), f.FieldType, map, depth));
            if (dst is ISerializationCallbackReceiver d) d.OnAfterDeserialize();
        }

        static object CopyValue(object v, Type t, Dictionary<Object, Object> map, int depth)
        {
            if (v == null) return DefaultFor(t, depth);
            if (v is Object o)
            {
                Object mapped;
                return map.TryGetValue(o, out mapped) ? mapped : o;
            }
            if (v is string || t.IsPrimitive || t.IsEnum) return v;
            var e = ElementType(t);
            if (e != null)
            {
                var items = ((IEnumerable)v).Cast<object>().Select(x => CopyValue(x, e, map, depth)).ToList();
                if (t.IsArray)
                {
                    var arr = Array.CreateInstance(e, items.Count);
                    for (int i = 0; i < items.Count; i++) arr.SetValue(items[i], i);
                    return arr;
                }
                var list = (IList)Activator.CreateInstance(t);
                foreach (var x in items) list.Add(x);
                return list;
            }
            if (v is UnityEventBase ev) return ev.CloneFor(map);
            if (depth >= MaxDepth) return t.IsValueType ? v : null;
            // The copy is made with the value's runtime type, so a derived object held in a field
            // of a base type stays derived here. Unity serializes such a field by its declared
            // type, so its Instantiate gives an object of that base type.
            var type = v.GetType();
            if (type.IsValueType && SerializedFields(type).Length == 0) return v;
            var copy = type.IsValueType ? Activator.CreateInstance(type) : (type.GetConstructor(Type.EmptyTypes) != null
                ? Activator.CreateInstance(type) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type));
            CopyFields(v, copy, map, depth + 1);
            return copy;
        }
    }
}
