// Stand-in for Unity's UnityEngine.Events (UnityAction delegates, UnityEvent with runtime listeners): plain, no persistent calls.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public abstract class UnityEventBase
    {
        // Runtime listeners are not serialized: a copied event starts without them, as in Unity.
        [NonSerialized] private List<Delegate> calls;
        private List<Delegate> Calls => calls ??= new List<Delegate>();

        protected void AddCall(Delegate call) { if (call != null) Calls.Add(call); }
        // Listeners added or removed while invoking take effect from the next Invoke.
        protected Delegate[] Prepare() => Calls.ToArray();
        public void RemoveAllListeners() => Calls.Clear();
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => AddCall(call);
        public void Invoke() { foreach (var c in Prepare()) ((UnityAction)c)(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => AddCall(call);
        public void Invoke(T0 arg0) { foreach (var c in Prepare()) ((UnityAction<T0>)c)(arg0); }
    }
}
