/*
 * Keeps a static registry from a type to the instances installed under it, and fills fields marked
 * with InstaBind from that registry. Add and Install put an object in its type's list, run Init on
 * it, then call that type's InstanceAdded listeners, while Get and GetOrNull return the first
 * entry. Init drops the object's earlier subscriptions, fills each bound field from the current
 * instance and, when autoUpdate is set, subscribes so later installs overwrite the field.
 * Instances and listeners sit in two static dictionaries that Reset replaces outright.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace DRIVE.Metagame.Core
{
    public static class Insta
    {
        /// <summary>
        /// Lookups through GetList leave empty entries behind, so the filter on Count keeps types
        /// that were only queried out of the result.
        /// </summary>
        public static IEnumerable<Type> InstalledTypes =>
            implementations.Where(kv => kv.Value.Count > 0).Select(kv => kv.Key);

        /// <summary>
        /// Each entry keeps insertion order, and index 0 is the instance that Get and GetOrNull
        /// return.
        /// </summary>
        private static Dictionary<Type, Implementations> implementations = new Dictionary<Type, Implementations>();

        private enum EventType
        {
            InstanceAdded,
            InstanceRemoved
        }

        private class Listener
        {
            /// <summary>
            /// Identity compared by Listeners.Remove; AddListener sets it to the delegate itself
            /// when no owner is given.
            /// </summary>
            public object owner;
            public Action<object> wrapped;
        }

        private class Listeners : ListenerList<Listener>
        {
            /// <summary>
            /// Owner is typed object, so == compares references and a delegate matches only if that
            /// very delegate object was stored as owner.
            /// </summary>
            public void Remove(object original)
            {
                Remove(l => l.owner == original);
            }

            public void Call(object arg)
            {
                // Runs under Process's lock, so a callback that adds or removes listeners here
                // only queues the change, and a callback that triggers this same list again makes
                // Lock throw.
                Process(l => l.wrapped(arg));
            }
        }

        private class EventHandlers<TE>
            where TE : Enum
        {
            private readonly Dictionary<TE, Listeners> listeners = new Dictionary<TE, Listeners>();

            public Listeners GetListeners(TE et)
            {
                if (!listeners.TryGetValue(et, out var list))
                {
                    listeners[et] = list = new Listeners();
                }

                return list;
            }

            public void RemoveAll(object owner)
            {
                foreach (var kv in listeners.Values)
                {
                    kv.Remove(owner);
                }
            }
        }

        /// <summary>
        /// Keyed by registered type, then by event type; listeners may be registered for a type
        /// before any instance of it exists.
        /// </summary>
        private static Dictionary<Type, EventHandlers<EventType>> eventHandlers = new Dictionary<Type, EventHandlers<EventType>>();

        public static void Reset()
        {
            Debug.Log("[Insta] Reset");
            // Replacing the dictionaries drops every instance and listener without calling
            // InstanceRemoved, and fields already bound keep their old values.
            implementations = new Dictionary<Type, Implementations>();
            eventHandlers = new Dictionary<Type, EventHandlers<EventType>>();
        }

        private class Implementations : ListenerList<object>
        {
        }

        private static Implementations GetList(Type t)
        {
            if (!implementations.TryGetValue(t, out var list))
            {
                list = new Implementations();
                implementations[t] = list;
            }

            return list;
        }

        private static Implementations GetList<T>()
            where T : class
        {
            return GetList(typeof(T));
        }

        public static void Add(Type t, object item)
        {
            // Appends rather than replaces, so after a second Add the first instance is still the
            // one Get returns; Install is the path that replaces.
            GetList(t).Add(item);
            Init(item);
            
            // Listeners run after Init, so a callback receives the new instance with its own bound
            // fields already set.
            GetListeners(t, EventType.InstanceAdded).Call(item);
        }

        public static void Add<T>(T item)
            where T : class
        {
            GetList<T>().Add(item);
            Init(item);

            GetListeners<T>(EventType.InstanceAdded).Call(item);
        }

        public static void Uninstall<T>()
            where T : class
        {
            RemoveAll<T>();
        }

        private static void RemoveAll(Type t)
        {
            var list = GetList(t);
            // While locked, a removal listener that adds an instance of this type only queues it,
            // and the loop bound is the count present at lock time; Unlock applies the queued add
            // and Clear below then removes it with the rest.
            list.Lock();
            for (var i = 0; i < list.Count; i++)
            {
                GetListeners(t, EventType.InstanceRemoved).Call(list.Get(i));
            }
            list.Unlock();
            list.Clear();
            // Dropping the key keeps the type out of InstalledTypes; eventHandlers is untouched,
            // so subscribers remain for the next install.
            implementations.Remove(t);
        }

        private static void RemoveAll<T>()
            where T : class
        {
            RemoveAll(typeof(T));
        }

        public static object Get(Type t)
        {
            // GetList inserts an empty entry for an unknown type, so even failed lookups add a key
            // to the dictionary.
            var list = GetList(t);
            if (list.Count > 0)
            {
                return list.Get(0);
            }

            throw new Exception("Instance of " + t.Name + " not found.");
        }

        public static object[] GetAll(Type t)
        {
            return GetList(t).ToArray();
        }

        public static object GetOrNull(Type t)
        {
            var list = GetList(t);
            if (list.Count > 0)
            {
                return list.Get(0);
            }

            return null;
        }

        public static T Get<T>()
            where T : class
        {
            return (T) Get(typeof(T));
        }

        public static T GetOrNull<T>()
            where T : class
        {
            return (T) GetOrNull(typeof(T));
        }

        public static bool Has<T>()
            where T : class
        {
            return GetOrNull<T>() != null;
        }

        private static Listeners GetListeners(Type t, EventType et)
        {
            if (!eventHandlers.TryGetValue(t, out var cbGroup))
            {
                eventHandlers[t] = cbGroup = new EventHandlers<EventType>();
            }

            return cbGroup.GetListeners(et);
        }

        private static Listeners GetListeners<T>(EventType et)
            where T : class
        {
            return GetListeners(typeof(T), et);
        }

        public static void AddListener(Type t, Action<object> a, object owner = null)
        {
            if (owner == null)
            {
                // With the delegate as owner, RemoveListener can find it by passing that same
                // delegate object; with an explicit owner only RemoveAllListeners(owner) removes
                // it.
                owner = a;
            }

            var l = new Listener {owner = owner, wrapped = a};
            GetListeners(t, EventType.InstanceAdded).Add(l);
        }

        public static void AddListener<T>(Action<T> a, object owner = null)
            where T : class
        {
            if (owner == null)
            {
                owner = a;
            }

            // The wrapper lambda is what gets invoked, but owner still holds a, so removal goes by
            // the caller's delegate rather than the wrapper.
            var l = new Listener {owner = owner, wrapped = o => a((T) o)};
            GetListeners<T>(EventType.InstanceAdded).Add(l);
        }

        public static void RemoveListener<T>(Action<T> a) where T : class
        {
            GetListeners<T>(EventType.InstanceAdded).Remove(a);
        }

        public static void RemoveAllListeners(object owner)
        {
            // Visits every type and event type, since one owner, such as an object passed to Init,
            // may hold subscriptions for several field types.
            foreach (var lg in eventHandlers)
            {
                lg.Value.RemoveAll(owner);
            }
        }

        public static object Install(Type t, object newImplementation)
        {
            // Compares by reference with the current first instance. Example: calling Install(x)
            // twice, the second call returns x without removing anything or firing InstanceAdded.
            if (GetOrNull(t) == newImplementation)
            {
                return newImplementation;
            }

            // Removal listeners run while the old instances are still listed, so Get inside them
            // returns the old instance.
            RemoveAll(t);
            Add(t, newImplementation);
            Debug.Log("Installed instance of " + t.Name);

            // Add already ran Init; Init unbinds the object first, so this run replaces its
            // subscriptions instead of doubling them.
            Init(newImplementation);
            return newImplementation;
        }

        public static T Install<T>(T newImplementation)
            where T : class
        {
            if (GetOrNull<T>() == newImplementation)
            {
                return newImplementation;
            }

            RemoveAll<T>();
            Add(newImplementation);

            Debug.Log("Installed instance of " + typeof(T).Name);

            Init(newImplementation);
            return newImplementation;
        }

        public static T InstallFromComponent<T>()
            where T : MonoBehaviour
        {
            return InstallFromComponent<T>(typeof(T));
        }

        public static T InstallFromComponent<T>(Type type)
            where T : MonoBehaviour
        {
            // The constructor adds a component of that type, and registration happens under T, so
            // InstallFromComponent<Base>(typeof(Derived)) installs the Derived component as the
            // Base instance.
            var go = new GameObject(type.Name, type);
            var impl = (T) go.GetComponent(type);
            Install(impl);

            return impl;
        }

        public static T InstallFromScene<T>(bool optional = false)
            where T : class
        {
            // Only the first match is installed; any further matches stay unregistered.
            var list = EditorUtil.FindInAllScenesArray<T>();
            if (list.Length > 0)
            {
                Install(list[0]);
                return list[0];
            }

            if (optional)
            {
                return null;
            }

            throw new Exception("Instance of " + typeof(T).Name + " not found on the scenes.");
        }

        public static T New<T>()
            where T : new()
        {
            // Binds the new object's fields without registering the object itself.
            var o = new T();
            Init(o);
            return o;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void Init(object o)
        {
            // Clears subscriptions owned by o from any earlier Init, so repeated Init calls do not
            // stack autoUpdate listeners.
            UnbindAll(o);
            // Walks up the base types because reflection on a subtype does not list private fields
            // declared in its bases.
            for (var subType = o.GetType(); subType != null; subType = subType.BaseType)
            {
                foreach (var f in subType.GetFields(BindingFlags.Instance | BindingFlags.Public |
                                                    BindingFlags.NonPublic)
                    .Where(f => f.GetCustomAttribute<InstaBind>() != null))
                {
                    var bindAttr = f.GetCustomAttribute<InstaBind>();
                    // Captured per field so the callback name is looked up on the class that
                    // declared the field, where its private methods are visible.
                    var declaringType = subType;

                    void UpdateCallback(object newValue)
                    {
                        if (!string.IsNullOrEmpty(bindAttr.callback))
                        {
                            // Looked up again on every update; a missing name is skipped by the
                            // null-conditional call, while a method that cannot take one argument
                            // makes Invoke throw.
                            var mi = declaringType.GetMethod(bindAttr.callback,
                                BindingFlags.Instance |
                                BindingFlags.Public | BindingFlags.NonPublic);
                            mi?.Invoke(o, new[] {newValue});
                        }

                        // The callback runs before this assignment, so inside it the field still
                        // holds the previous instance and the argument holds the new one.
                        f.SetValue(o, newValue);
                    }

                    if (bindAttr.autoUpdate)
                    {
                        // Owner is o, so the next Init or UnbindAll of o removes it; keyed on the
                        // exact field type, so installs under a base or derived type do not update
                        // the field.
                        AddListener(f.FieldType, UpdateCallback, o);
                    }

                    var instanceValue = GetOrNull(f.FieldType);
                    if (instanceValue != null)
                    {
                        UpdateCallback(instanceValue);
                    }
                    else
                    {
                        // A missing instance is only logged; with autoUpdate a later install fills
                        // the field.
                        Debug.Log(
                            $"Cant init field {f.Name} of type {f.FieldType.Name} for {o}", o as
                            UnityEngine.Object);
                    }
                }
            }
        }

        public static void UnbindAll(object o)
        {
            RemoveAllListeners(o);
        }

        public static GameObject Instantiate(GameObject prefab, Transform parent)
        {
            var newGo = UnityEngine.Object.Instantiate(prefab, parent);
            InitGameObject(newGo);
            return newGo;
        }

        public static GameObject Instantiate(GameObject prefab, Vector3 position, Quaternion rotation,
            Transform parent)
        {
            var newGo = UnityEngine.Object.Instantiate(prefab, position, rotation, parent);
            InitGameObject(newGo);
            return newGo;
        }

        public static void InitGameObject(GameObject go)
        {
            // Depth first: the root's components are initialised before each child subtree.
            foreach (var c in go.GetComponents<MonoBehaviour>())
            {
                Init(c);
            }

            for (var i = 0; i < go.transform.childCount; i++)
            {
                InitGameObject(go.transform.GetChild(i).gameObject);
            }
        }
    }
}
