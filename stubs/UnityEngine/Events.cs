// Stand-in for Unity's UnityEngine.Events: UnityAction delegates and UnityEvent with runtime listeners.
// Persistent (inspector) listeners are the ones added through AddPersistentListener; Instantiate copies those only, as Unity does.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
    public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

    [Serializable]
    public abstract class UnityEventBase
    {
        internal readonly List<Delegate> m_Runtime = new List<Delegate>();
        internal readonly List<Delegate> m_Persistent = new List<Delegate>();

        internal UnityEventBase CloneForInstantiate()
        {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            copy.m_Persistent.AddRange(m_Persistent);
            return copy;
        }

        protected void AddDelegate(Delegate d) { if (d != null) m_Runtime.Add(d); }
        protected void RemoveDelegate(Delegate d)
        {
            int i = m_Runtime.FindLastIndex(x => x.Equals(d));
            if (i >= 0) m_Runtime.RemoveAt(i);
        }

        public void RemoveAllListeners() => m_Runtime.Clear();

        public override string ToString() => base.ToString() + " " + GetType().FullName;
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public UnityEvent() { }
        public void AddListener(UnityAction call) => AddDelegate(call);
        public void RemoveListener(UnityAction call) => RemoveDelegate(call);
        public void Invoke()
        {
            foreach (var d in m_Persistent.Concat(m_Runtime).ToArray())
            {
                try { ((UnityAction)d)(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public UnityEvent() { }
        public void AddListener(UnityAction<T0> call) => AddDelegate(call);
        public void RemoveListener(UnityAction<T0> call) => RemoveDelegate(call);
        public void Invoke(T0 arg0)
        {
            foreach (var d in m_Persistent.Concat(m_Runtime).ToArray())
            {
                try { ((UnityAction<T0>)d)(arg0); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public UnityEvent() { }
        public void Invoke(T0 arg0, T1 arg1)
        {
            foreach (var d in m_Persistent.Concat(m_Runtime).ToArray())
            {
                try { ((UnityAction<T0, T1>)d)(arg0, arg1); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public UnityEvent() { }
        public void Invoke(T0 arg0, T1 arg1, T2 arg2)
        {
            foreach (var d in m_Persistent.Concat(m_Runtime).ToArray())
            {
                try { ((UnityAction<T0, T1, T2>)d)(arg0, arg1, arg2); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2, T3> : UnityEventBase
    {
        public UnityEvent() { }
        public void Invoke(T0 arg0, T1 arg1, T2 arg2, T3 arg3)
        {
            foreach (var d in m_Persistent.Concat(m_Runtime).ToArray())
            {
                try { ((UnityAction<T0, T1, T2, T3>)d)(arg0, arg1, arg2, arg3); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }
}
