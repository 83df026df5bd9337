// Part of the Unity stand-in: finds a script's messages (Awake, Start, Update, ...) by name,
// private ones and those of base classes included, as Unity does, and calls them with errors
// logged rather than thrown.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Reflection;

namespace UnityEngine.StandIn
{
    internal sealed class Messages
    {
        private static readonly ConcurrentDictionary<Type, Messages> cache = new ConcurrentDictionary<Type, Messages>();

        public MethodInfo Awake, OnEnable, Start, Update, LateUpdate, FixedUpdate, OnDisable, OnDestroy;
        public MethodInfo OnApplicationQuit, OnApplicationFocus, OnApplicationPause;
        public MethodInfo OnValidate, OnDrawGizmos;

        public bool HasFrameMessages => Start != null || Update != null || LateUpdate != null || FixedUpdate != null;

        public static Messages For(Type type) => cache.GetOrAdd(type, t => new Messages(t));

        private Messages(Type type)
        {
            Awake = Find(type, "Awake");
            OnEnable = Find(type, "OnEnable");
            Start = Find(type, "Start");
            Update = Find(type, "Update");
            LateUpdate = Find(type, "LateUpdate");
            FixedUpdate = Find(type, "FixedUpdate");
            OnDisable = Find(type, "OnDisable");
            OnDestroy = Find(type, "OnDestroy");
            OnApplicationQuit = Find(type, "OnApplicationQuit");
            OnApplicationFocus = Find(type, "OnApplicationFocus", typeof(bool));
            OnApplicationPause = Find(type, "OnApplicationPause", typeof(bool));
            OnValidate = Find(type, "OnValidate");
            OnDrawGizmos = Find(type, "OnDrawGizmos");
        }

        /// <summary>The most derived declaration wins; the search stops at the engine's own
        /// classes.</summary>
        private static MethodInfo Find(Type type, string name, params Type[] parameters)
        {
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component)
                 && t != typeof(ScriptableObject) && t != typeof(Object); t = t.BaseType)
            {
                var m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                    null, parameters, null);
                if (m != null) return m;
            }
            return null;
        }

        /// <summary>Calls the message; an IEnumerator result runs as a coroutine.</summary>
        public static void Call(Object target, MethodInfo method, params object[] args)
        {
            if (method == null) return;
            try
            {
                var result = method.Invoke(target, args.Length == 0 ? null : args);
                // Any message that returns an IEnumerator is started as a coroutine here, Awake
                // and Update included, whereas Unity runs only Start (and a few event messages) as
                // coroutines. It is started only while the object is active in the hierarchy;
                // otherwise the returned routine is dropped.
                if (result is IEnumerator routine && target is MonoBehaviour mb && mb.gameObject.activeInHierarchy)
                {
                    Coroutines.Start(mb, routine, method.Name);
                }
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
        }
    }
}
