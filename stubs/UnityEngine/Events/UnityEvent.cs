// Stand-in for Unity's UnityEngine.Events (UnityAction, UnityEvent, UnityEvent<T0>): Invoke calls
// the listeners wired in the inspector (persistent calls, read from scene data), then those added
// at run time, in order. A clone keeps the persistent calls and starts with no run-time
// listeners, as a Unity clone does.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract partial class UnityEventBase
    {
        [SerializeField]
        private PersistentCallGroup m_PersistentCalls = new PersistentCallGroup();

        /// <summary>The run-time listeners, in the order they were added.</summary>
        [NonSerialized]
        private List<Delegate> listeners;

        private List<Delegate> Listeners => listeners ??= new List<Delegate>();

        internal void AddCall(Delegate call)
        {
            if (call == null) throw new ArgumentNullException(nameof(call));
            Listeners.Add(call);
        }

        internal void RemoveCall(Delegate call)
        {
            if (call == null) return;
            Listeners.RemoveAll(d => d.Equals(call));
        }

        /// <summary>The listeners as they are when Invoke starts: listeners added or removed by a
        /// listener take effect from the next Invoke.</summary>
        internal Delegate[] Calls() => listeners == null ? Array.Empty<Delegate>() : listeners.ToArray();

        internal void InvokePersistentCalls() => m_PersistentCalls.Invoke();

        public void RemoveAllListeners() => listeners?.Clear();
    }

    [Serializable]
    public partial class UnityEvent : UnityEventBase
    {
        public UnityEvent() { }

        public void AddListener(UnityAction call) => AddCall(call);

        public void Invoke()
        {
            var calls = Calls();
            InvokePersistentCalls();
            foreach (UnityAction call in calls) call();
        }
    }

    [Serializable]
    public partial class UnityEvent<T0> : UnityEventBase
    {
        public UnityEvent() { }

        public void AddListener(UnityAction<T0> call) => AddCall(call);

        public void RemoveListener(UnityAction<T0> call) => RemoveCall(call);

        public void Invoke(T0 arg0)
        {
            var calls = Calls();
            InvokePersistentCalls();
            foreach (UnityAction<T0> call in calls) call(arg0);
        }
    }
}
