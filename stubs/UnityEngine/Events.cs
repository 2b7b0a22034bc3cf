// Stand-in for the Unity engine (not Unity): UnityEvent and UnityAction. Listeners added by code; an Instantiate
// copy keeps only the persistent listeners (the inspector's, AddVoidPersistentListener), as Unity serializes those alone.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public abstract class UnityEventBase
    {
        // The inspector's listeners, called first: methods of Objects, which Instantiate points at the copies of their objects
        internal readonly List<UnityAction> persistentCalls = new List<UnityAction>();
        protected void InvokePersistent() { foreach (var c in persistentCalls.ToArray()) c(); }
        // Unity's own (internal), which the inspector's listeners go through
        internal void AddVoidPersistentListener(UnityAction call) => persistentCalls.Add(call);
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction call) => calls.Add(call);
        /// <summary>
        /// Removes only the first entry of a listener added more than once, whereas Unity's
        /// RemoveListener removes every entry for that listener.
        /// </summary>
        public void RemoveListener(UnityAction call) => calls.Remove(call);
        public void RemoveAllListeners() => calls.Clear();
        public void Invoke() { InvokePersistent(); foreach (var c in calls.ToArray()) c(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => calls.Add(call);
        public void RemoveListener(UnityAction<T0> call) => calls.Remove(call);
        public void RemoveAllListeners() => calls.Clear();
        public void Invoke(T0 arg0) { InvokePersistent(); foreach (var c in calls.ToArray()) c(arg0); }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        readonly List<UnityAction<T0, T1>> calls = new List<UnityAction<T0, T1>>();
        public void AddListener(UnityAction<T0, T1> call) => calls.Add(call);
        public void RemoveListener(UnityAction<T0, T1> call) => calls.Remove(call);
        public void RemoveAllListeners() => calls.Clear();
        public void Invoke(T0 arg0, T1 arg1) { InvokePersistent(); foreach (var c in calls.ToArray()) c(arg0, arg1); }
    }
}
