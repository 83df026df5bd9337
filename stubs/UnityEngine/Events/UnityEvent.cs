// Stand-in for Unity's UnityEngine.Events (UnityAction, UnityEvent, UnityEvent<T0>): listeners
// added at run time are kept and called in order by Invoke. Persistent (inspector) listeners do
// not exist here, so a clone starts with no listeners, as a Unity clone has no run-time ones.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract partial class UnityEventBase
    {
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

        public void RemoveAllListeners() => listeners?.Clear();
    }

    [Serializable]
    public partial class UnityEvent : UnityEventBase
    {
        public UnityEvent() { }

        public void AddListener(UnityAction call) => AddCall(call);

        public void Invoke()
        {
            foreach (UnityAction call in Calls()) call();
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
            foreach (UnityAction<T0> call in Calls()) call(arg0);
        }
    }
}
