// Stand-in for UnityEngine's object model (Object, GameObject, Component, Behaviour, MonoBehaviour,
// ScriptableObject): the engine is not available here. Lifecycle messages are sent by Player.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    [Flags]
    public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }

    public class Object
    {
        static int s_NextId;
        internal static readonly List<Object> s_Live = new List<Object>();
        /// <summary>
        /// IDs are handed out from 1 upward for every object here, whereas Unity gives objects
        /// created at runtime negative IDs.
        /// </summary>
        readonly int m_InstanceID = ++s_NextId;
        internal bool m_Destroyed;
        string m_Name = "";

        public Object() { s_Live.Add(this); }

        public virtual string name { get { return m_Name; } set { m_Name = value; } }
        public HideFlags hideFlags { get; set; }
        public int GetInstanceID() { return m_InstanceID; }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }
        public override bool Equals(object other) { return ReferenceEquals(this, other) || (other == null && m_Destroyed); }
        public override int GetHashCode() { return m_InstanceID; }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_Destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t) { if (!IsNull(obj)) Player.QueueDestroy(obj, t); }
        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null) return;
            go = go.transform.root.gameObject;
            go.m_Scene?.roots.Remove(go);
            go.m_Scene = Player.DontDestroyScene;
            go.m_Scene.roots.Add(go);
        }

        internal virtual void DestroyNow() { m_Destroyed = true; s_Live.Remove(this); }

        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Instantiate((Object)original, parent, false); }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Instantiate((Object)original, parent, worldPositionStays); }
        public static Object Instantiate(Object original) { return Instantiate(original, null, false); }
        public static Object Instantiate(Object original, Transform parent, bool worldPositionStays)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is ScriptableObject so) return Serializer.CloneScriptable(so);
            var srcGo = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject clone;
            using (Player.SuspendLifecycle())
            {
                clone = Serializer.CloneHierarchy(srcGo, map);
                clone.name = srcGo.name + "(Clone)";
                if (parent != null) clone.transform.SetParent(parent, worldPositionStays);
            }
            clone.ActivateIfNeeded();
            return original is GameObject ? clone : map[original];
        }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
        public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
        public static Object[] FindObjectsOfType(Type type)
        {
            return s_Live.Where(o => !o.m_Destroyed && type.IsInstanceOfType(o) && IsLiveInScene(o)).ToArray();
        }
        static bool IsLiveInScene(Object o)
        {
            var go = o as GameObject ?? (o as Component)?.gameObject;
            if (go == null) return false;
            if (!go.activeInHierarchy) return false;
            return !(o is Behaviour b) || b.enabled;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal bool m_IsAsset;
        internal SceneData m_Scene;
        Transform m_Transform;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            m_IsAsset = Player.BuildingAsset;
            if (!m_IsAsset) { m_Scene = Player.SceneForNewObjects; m_Scene?.roots.Add(this); }
            m_Transform = new Transform();
            AttachComponent(m_Transform);
            foreach (var t in components) AddComponent(t);
        }

        public Transform transform { get { return m_Transform; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any integer is stored as given in this stub; Unity accepts only layers 0 to 31 and
        /// reports an error for any other value.
        /// </summary>
        public int layer { get; set; }
        public bool activeSelf { get { return m_ActiveSelf; } }
        public bool activeInHierarchy
        {
            get
            {
                if (m_Destroyed || !m_ActiveSelf || m_IsAsset) return false;
                var p = transform.parent;
                return p == null ? m_Scene != null && (m_Scene.isLoaded || Player.LifecycleSuspended) : p.gameObject.activeInHierarchy;
            }
        }

        internal void AttachComponent(Component c)
        {
            c.m_GameObject = this;
            c.name = name;
            m_Components.Add(c);
        }

        internal void ReplaceTransform(Transform t)
        {
            int i = m_Components.IndexOf(m_Transform);
            t.m_GameObject = this;
            t.CopyFrom(m_Transform);
            m_Components[i] = t;
            m_Transform.m_Destroyed = true;
            s_Live.Remove(m_Transform);
            m_Transform = t;
        }

        public override string name
        {
            get { return base.name; }
            set { base.name = value; foreach (var c in m_Components) c.name = value; }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            bool was = activeInHierarchy;
            m_ActiveSelf = value;
            bool now = activeInHierarchy;
            if (!was && now) Player.Activate(this);
            else if (was && !now) Player.Deactivate(this);
        }

        internal void ActivateIfNeeded() { if (activeInHierarchy) Player.Activate(this); }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(RectTransform) || componentType.IsSubclassOf(typeof(Transform)))
            {
                var rt = (Transform)Activator.CreateInstance(componentType);
                ReplaceTransform(rt);
                return rt;
            }
            var c = (Component)Activator.CreateInstance(componentType);
            Serializer.FillDefaults(c);
            AttachComponent(c);
            // Only the first type named in each RequireComponent is added here; Unity's attribute
            // takes up to three types and adds each one that is missing.
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                if (req.m_Type0 != null && GetComponent(req.m_Type0) == null) AddComponent(req.m_Type0);
            if (activeInHierarchy) Player.AwakeAndEnable(c);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type) { return m_Components.FirstOrDefault(c => !c.m_Destroyed && type.IsInstanceOfType(c)); }
        public T[] GetComponents<T>() { return m_Components.Where(c => !c.m_Destroyed && c is T).Cast<T>().ToArray(); }
        public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>(false).FirstOrDefault(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }
        static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            list.AddRange(go.GetComponents<T>());
            foreach (Transform child in go.transform) Collect(child.gameObject, includeInactive, list);
        }
        public T GetComponentInParent<T>() { return GetComponentsInParent<T>(false).FirstOrDefault(); }
        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            for (var t = transform; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy) list.AddRange(t.gameObject.GetComponents<T>());
            return list.ToArray();
        }

        internal override void DestroyNow()
        {
            if (m_Destroyed) return;
            if (activeInHierarchy) Player.Deactivate(this);
            foreach (var child in transform.Cast<Transform>().ToList()) child.gameObject.DestroyNow();
            foreach (var c in m_Components.ToList()) { Player.SendDestroy(c); c.m_Destroyed = true; s_Live.Remove(c); }
            transform.DetachFromParent();
            m_Scene?.roots.Remove(this);
            base.DestroyNow();
        }
    }

    public class Component : Object
    {
        internal GameObject m_GameObject;
        internal bool m_Awoken, m_EnabledSent, m_Started;
        public GameObject gameObject { get { return m_GameObject; } }
        public virtual Transform transform { get { return m_GameObject.transform; } }
        // As Unity: a component's name is its GameObject's name (UIAssemblyCache renames a loaded page through it).
        public override string name { get { return m_GameObject != null ? m_GameObject.name : base.name; } set { if (m_GameObject != null && m_GameObject.name != value) m_GameObject.name = value; base.name = value; } }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
        public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return gameObject.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return gameObject.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return gameObject.GetComponentInParent<T>(); }

        internal override void DestroyNow()
        {
            if (m_Destroyed) return;
            if (this is Transform) { m_GameObject.DestroyNow(); return; }
            if (m_GameObject.activeInHierarchy && this is Behaviour b && b.enabled) Player.SendDisable(this);
            Player.SendDestroy(this);
            m_GameObject.m_Components.Remove(this);
            base.DestroyNow();
        }
    }

    public class Behaviour : Component
    {
        bool m_Enabled = true;
        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (gameObject != null && gameObject.activeInHierarchy)
                {
                    if (value) Player.AwakeAndEnable(this); else Player.SendDisable(this);
                }
            }
        }
        internal void SetEnabledSilently(bool value) { m_Enabled = value; }
        public bool isActiveAndEnabled { get { return m_Enabled && gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal readonly List<Coroutine> m_Coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine);
            m_Coroutines.Add(co);
            co.Step();
            return co;
        }
        // As Unity: only a coroutine running on this behaviour is stopped.
        public void StopCoroutine(Coroutine routine) { if (routine != null && routine.m_Owner == this) { routine.m_Done = true; m_Coroutines.Remove(routine); } }
        public void StopCoroutine(IEnumerator routine) { StopCoroutine(m_Coroutines.FirstOrDefault(c => c.m_Root == routine)); }
        public void StopAllCoroutines() { foreach (var c in m_Coroutines) c.m_Done = true; m_Coroutines.Clear(); }


    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type);
            Serializer.FillDefaults(so);
            Player.SendMessage(so, "Awake");
            Player.SendMessage(so, "OnEnable");
            return so;
        }
    }
}
