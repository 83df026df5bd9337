// Part of the Unity stand-in: when Awake, OnEnable, Start, OnDisable and OnDestroy run, as
// components are added, objects activated, enabled, cloned and destroyed.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.StandIn
{
    /// <summary>
    /// Keeps per-component lifecycle state in a reference-keyed dictionary and calls Unity's
    /// messages from it. Adding a component, activating or deactivating a hierarchy, and toggling
    /// enabled all go through Activate and Deactivate, whose flags make Awake run at most once and
    /// pair each OnEnable with one OnDisable. Destroying runs OnDisable, then OnDestroy only on
    /// awoken components, and drops their state. The updatable list, filled in add order, drives
    /// Start and the frame messages, and Reset clears the state and the list.
    /// </summary>
    internal static class Lifecycle
    {
        /// <summary>State the engine keeps for each live component.</summary>
        internal sealed class State
        {
            public bool awoken;
            public bool enabledCalled;
            public bool started;
            public Messages messages;
        }

        private static readonly Dictionary<Object, State> states = new Dictionary<Object, State>(ReferenceEqualityComparer.Instance);

        /// <summary>Components with frame messages, in the order they were added.</summary>
        internal static readonly List<Component> updatable = new List<Component>();

        internal static State StateOf(Object o)
        {
            if (!states.TryGetValue(o, out var s))
            {
                states[o] = s = new State { messages = Messages.For(o.GetType()) };
            }
            return s;
        }

        internal static IEnumerable<Component> LiveComponents()
            => states.Keys.OfType<Component>().Where(c => !c.isDestroyed).ToList();

        internal static IEnumerable<Type> RequiredComponents(Type componentType)
        {
            foreach (RequireComponent r in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (var t in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
                {
                    if (t != null && t != componentType) yield return t;
                }
            }
        }

        private static bool IsEnabled(Component c) => !(c is Behaviour b) || b.enabled;

        internal static void ComponentAdded(Component c)
        {
            var state = Register(c);
            if (c.gameObject.activeInHierarchy) Activate(c, state);
        }

        private static State Register(Component c)
        {
            var state = StateOf(c);
            if (state.messages.HasFrameMessages) updatable.Add(c);
            return state;
        }

        /// <summary>Awake once, then OnEnable when enabled.</summary>
        private static void Activate(Component c, State state)
        {
            if (!EditorStandIn.Runs(c)) return;
            if (!state.awoken)
            {
                state.awoken = true;
                Messages.Call(c, state.messages.Awake);
            }
            if (!c.isDestroyed && c.gameObject.activeInHierarchy && IsEnabled(c) && !state.enabledCalled)
            {
                state.enabledCalled = true;
                Messages.Call(c, state.messages.OnEnable);
            }
        }

        private static void Deactivate(Component c, State state)
        {
            if (!state.enabledCalled) return;
            state.enabledCalled = false;
            Messages.Call(c, state.messages.OnDisable);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b.gameObject == null || !b.gameObject.activeInHierarchy || !states.TryGetValue(b, out var state)) return;
            if (b.enabled) Activate(b, state);
            else Deactivate(b, state);
        }

        /// <summary>Runs down the hierarchy from go, parents before children, skipping children
        /// whose own activeSelf keeps them inactive.</summary>
        internal static void HierarchyActivationChanged(GameObject go, bool active)
        {
            foreach (var c in go.componentList.ToList())
            {
                if (c.isDestroyed || !states.TryGetValue(c, out var state)) continue;
                if (active)
                {
                    if (!go.activeInHierarchy) return;
                    Activate(c, state);
                }
                else
                {
                    Deactivate(c, state);
                    if (c is MonoBehaviour mb) Coroutines.StopAll(mb);
                }
            }
            foreach (var child in go.transform.children.ToList())
            {
                if (child.gameObject.activeSelf) HierarchyActivationChanged(child.gameObject, active);
            }
        }

        internal static void ClonedHierarchyCreated(GameObject clone)
        {
            foreach (var go in clone.EnumerateChildren(true).ToList())
            {
                foreach (var c in go.componentList) Register(c);
            }
            clone.ApplyPendingActive();
            if (clone.activeInHierarchy) HierarchyActivationChanged(clone, true);
        }

        internal static void AssetCreated(ScriptableObject asset)
        {
            var state = StateOf(asset);
            state.awoken = true;
            Messages.Call(asset, state.messages.Awake);
            state.enabledCalled = true;
            Messages.Call(asset, state.messages.OnEnable);
        }

        /// <summary>OnDisable for the whole hierarchy first, then OnDestroy, children first.</summary>
        internal static void DestroyGameObject(GameObject go)
        {
            if (go.activeInHierarchy) HierarchyActivationChanged(go, false);
            if (go.transform.parent != null) go.transform.parent.children.RemoveRef(go.transform);
            else SceneRegistry.RemoveRoot(go);
            DestroyRecursive(go);
        }

        private static void DestroyRecursive(GameObject go)
        {
            foreach (var child in go.transform.children.ToList()) DestroyRecursive(child.gameObject);
            foreach (var c in go.componentList.ToList()) DestroyComponentState(c);
            go.isDestroyed = true;
        }

        internal static void DestroyComponent(Component c)
        {
            if (states.TryGetValue(c, out var state) && c.gameObject.activeInHierarchy) Deactivate(c, state);
            c.gameObject.componentList.RemoveRef(c);
            DestroyComponentState(c);
        }

        private static void DestroyComponentState(Component c)
        {
            if (c.isDestroyed) return;
            if (c is MonoBehaviour mb)
            {
                Coroutines.StopAll(mb);
                Invokes.Cancel(mb, null);
            }
            if (states.TryGetValue(c, out var state))
            {
                if (state.awoken) Messages.Call(c, state.messages.OnDestroy);
                states.Remove(c);
            }
            updatable.RemoveRef(c);
            c.isDestroyed = true;
        }

        /// <summary>Start for every active, enabled component that has not started yet.</summary>
        internal static void RunPendingStarts()
        {
            foreach (var c in updatable.ToList())
            {
                if (c.isDestroyed || !states.TryGetValue(c, out var state) || state.started) continue;
                if (!c.gameObject.activeInHierarchy || !IsEnabled(c) || !EditorStandIn.Runs(c)) continue;
                state.started = true;
                Messages.Call(c, state.messages.Start);
            }
        }

        /// <summary>Calls a frame message on every started, active and enabled component.</summary>
        internal static void RunFrameMessage(Func<Messages, System.Reflection.MethodInfo> message)
        {
            foreach (var c in updatable.ToList())
            {
                if (c.isDestroyed || !states.TryGetValue(c, out var state) || !state.started) continue;
                if (!c.gameObject.activeInHierarchy || !IsEnabled(c) || !EditorStandIn.Runs(c)) continue;
                Messages.Call(c, message(state.messages));
            }
        }

        internal static void RunApplicationMessage(Func<Messages, System.Reflection.MethodInfo> message, params object[] args)
        {
            foreach (var c in LiveComponents())
            {
                Messages.Call(c, message(StateOf(c).messages), args);
            }
        }

        internal static void Reset()
        {
            states.Clear();
            updatable.Clear();
        }
    }
}
