// Stand-in for UnityEngine.Events (engine not available here): UnityEvent with persistent calls (what the
// inspector wires, kept through Instantiate) and runtime listeners.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    /// <summary>
    /// Persistent calls are found by method name through reflection on each Invoke, retargeted to
    /// copied objects by CloneFor, and run before the runtime listeners, which are combined into
    /// one delegate.
    /// </summary>
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        [Serializable]
        internal class PersistentCall
        {
            public Object target;
            public string methodName;
            public object argument;
        }

        [NonSerialized] internal List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        [NonSerialized] protected Delegate m_Runtime;

        // What the inspector does when a listener is wired to an event (UnityEditor.Events.UnityEventTools).
        // With an argument: a call that passes the value set in the inspector.
        public void AddPersistentListener(Delegate call, object argument = null)
        {
            m_PersistentCalls.Add(new PersistentCall { target = (Object)call.Target, methodName = call.Method.Name, argument = argument });
        }
        public void RemoveAllListeners() { m_Runtime = null; }

        internal UnityEventBase CloneFor(Dictionary<Object, Object> map)
        {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType());
            foreach (var c in m_PersistentCalls)
            {
                Object t;
                copy.m_PersistentCalls.Add(new PersistentCall { target = c.target != null && map.TryGetValue(c.target, out t) ? t : c.target, methodName = c.methodName, argument = c.argument });
            }
            return copy;
        }

        protected void InvokeAll(object[] args)
        {
            foreach (var c in m_PersistentCalls.ToList())
            {
                if (!c.target) continue;
                var callArgs = c.argument != null ? new[] { c.argument } : args;
                var m = c.target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .Where(x => x.Name == c.methodName).OrderBy(x => x.GetParameters().Length == callArgs.Length ? 0 : 1).First();
                m.Invoke(c.target, m.GetParameters().Length == callArgs.Length ? callArgs : new object[m.GetParameters().Length]);
            }
            if (m_Runtime != null) m_Runtime.DynamicInvoke(args);
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { m_Runtime = Delegate.Combine(m_Runtime, call); }
        public void RemoveListener(UnityAction call) { m_Runtime = Delegate.Remove(m_Runtime, call); }
        public void Invoke() { InvokeAll(new object[0]); }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { m_Runtime = Delegate.Combine(m_Runtime, call); }
        public void RemoveListener(UnityAction<T0> call) { m_Runtime = Delegate.Remove(m_Runtime, call); }
        public void Invoke(T0 arg0) { InvokeAll(new object[] { arg0 }); }
    }
}
