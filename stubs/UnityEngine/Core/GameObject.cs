// Stand-in for Unity's UnityEngine.GameObject: components, activation down the hierarchy with
// the Awake, OnEnable and OnDisable messages, tags, layers and scene membership.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public enum PrimitiveType
    {
        Sphere,
        Capsule,
        Cylinder,
        Cube,
        Plane,
        Quad,
    }

    public sealed partial class GameObject : Object
    {
        internal readonly List<Component> componentList = new List<Component>();
        private bool activeSelfState = true;
        private string tagName = "Untagged";

        /// <summary>The scene of a root object; children report their root's scene.</summary>
        internal SceneRegistry.SceneData sceneData;

        public GameObject(string name) : this(name, new Type[0]) { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            var transformType = components.Any(t => typeof(RectTransform).IsAssignableFrom(t)) ? typeof(RectTransform) : typeof(Transform);
            var t = (Transform)Activator.CreateInstance(transformType, true);
            t.gameObject = this;
            componentList.Add(t);
            SceneRegistry.AddRoot(this, SceneRegistry.Active);
            foreach (var type in components)
            {
                if (!typeof(Transform).IsAssignableFrom(type)) AddComponent(type);
            }
        }

        internal GameObject(string name, Transform existingTransform, SceneRegistry.SceneData scene)
        {
            this.name = name;
            existingTransform.gameObject = this;
            componentList.Add(existingTransform);
            SceneRegistry.AddRoot(this, scene);
        }

        public Transform transform => (Transform)componentList[0];

        public GameObject gameObject => this;

        public bool activeSelf => activeSelfState;

        public bool activeInHierarchy
        {
            get
            {
                if (isDestroyed || !activeSelfState) return false;
                var parent = transform.parent;
                return parent == null || parent.gameObject.activeInHierarchy;
            }
        }

        /// <summary>
        /// Any int is stored here, whereas Unity accepts only layers 0 to 31 and reports an error
        /// for any other value.
        /// </summary>
        public int layer { get; set; }

        public string tag
        {
            get => tagName;
            // Any string is accepted as a tag here, whereas Unity throws for a tag that is not
            // defined in the project's tag list.
            set => tagName = value;
        }

        /// <summary>
        /// This is a plain string comparison, so an undefined tag just gives false, whereas Unity
        /// reports an error for a tag that is not defined.
        /// </summary>
        public bool CompareTag(string tag) => tagName == tag;

        public Scene scene => new Scene(transform.root.gameObject.sceneData);

        public void SetActive(bool value)
        {
            if (activeSelfState == value || isDestroyed) return;
            var wasActive = activeInHierarchy;
            activeSelfState = value;
            var nowActive = activeInHierarchy;
            if (wasActive != nowActive) Lifecycle.HierarchyActivationChanged(this, nowActive);
        }

        #region Components

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>
        /// Adds the components named by RequireComponent first, then this one, and runs its Awake
        /// and OnEnable when the object is active in the hierarchy.
        /// </summary>
        public Component AddComponent(Type componentType)
        {
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (typeof(RectTransform).IsAssignableFrom(componentType) && !(transform is RectTransform))
                {
                    transform.ReplaceWith(new RectTransform());
                }
                return transform;
            }

            foreach (var required in Lifecycle.RequiredComponents(componentType))
            {
                if (GetComponent(required) == null) AddComponent(required);
            }

            if (componentType.IsDefined(typeof(DisallowMultipleComponent), true) && GetComponent(componentType) != null)
            {
                Debug.LogWarning($"Can't add component '{componentType.Name}' to {name} because such a component is already added to the game object!");
                return null;
            }

            var component = (Component)SerializedCopy.CreateInstance(componentType);
            component.gameObject = this;
            componentList.Add(component);
            Lifecycle.ComponentAdded(component);
            return component;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type)
        {
            foreach (var c in componentList)
            {
                if (!c.isDestroyed && type.IsInstanceOfType(c)) return c;
            }
            return null;
        }

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T[] GetComponents<T>() => GetComponents(typeof(T)).Cast<T>().ToArray();

        public Component[] GetComponents(Type type) => componentList.Where(c => !c.isDestroyed && type.IsInstanceOfType(c)).ToArray();

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

        public T GetComponentInChildren<T>(bool includeInactive) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive)
            => EnumerateChildren(includeInactive).SelectMany(go => go.GetComponents<T>()).ToArray();

        public T GetComponentInParent<T>() => GetComponentInParent<T>(false);

        public T GetComponentInParent<T>(bool includeInactive) => GetComponentsInParent<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var results = new List<T>();
            for (var t = transform; t != null; t = t.parent)
            {
                if (includeInactive || t.gameObject.activeInHierarchy) results.AddRange(t.gameObject.GetComponents<T>());
            }
            return results.ToArray();
        }

        /// <summary>This object and its descendants, depth first, parents before children.</summary>
        internal IEnumerable<GameObject> EnumerateChildren(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            yield return this;
            foreach (var child in transform.children.ToList())
            {
                foreach (var go in child.gameObject.EnumerateChildren(includeInactive)) yield return go;
            }
        }

        #endregion

        #region Statics

        /// <summary>
        /// An undefined tag gives an empty array in this stub, whereas Unity throws for a tag that
        /// is not defined.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
            => SceneRegistry.AllRoots().SelectMany(r => r.EnumerateChildren(false)).Where(go => go.CompareTag(tag)).ToArray();

        #endregion

        internal override void DestroyNow()
        {
            if (isDestroyed) return;
            Lifecycle.DestroyGameObject(this);
        }

        /// <summary>Copies an object, its children and their components' serialized fields.</summary>
        internal static GameObject CloneHierarchy(GameObject source, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            var map = new Dictionary<Object, Object>();
            var clone = CloneShell(source, map);
            foreach (var pair in map.ToList())
            {
                if (pair.Key is Component sourceComponent && !(sourceComponent is Transform))
                {
                    SerializedCopy.CopyFields(sourceComponent, pair.Value, map);
                }
            }

            var t = clone.transform;
            if (parent != null)
            {
                t.SetParent(parent, false);
                if (worldPositionStays && position == null)
                {
                    t.position = source.transform.position;
                    t.rotation = source.transform.rotation;
                }
            }
            if (position != null) t.position = position.Value;
            if (rotation != null) t.rotation = rotation.Value;

            Lifecycle.ClonedHierarchyCreated(clone);
            return clone;
        }

        /// <summary>Objects and components without their fields; all start inactive so that no
        /// message runs before the fields are copied.</summary>
        private static GameObject CloneShell(GameObject source, Dictionary<Object, Object> map)
        {
            var st = source.transform;
            var t = (Transform)Activator.CreateInstance(st.GetType(), true);
            var clone = new GameObject(source.name, t, SceneRegistry.Active);
            clone.activeSelfState = false;
            clone.pendingActiveSelf = source.activeSelfState;
            clone.layer = source.layer;
            clone.tag = source.tag;
            t.CopyLocalState(st);
            map[source] = clone;
            map[st] = t;
            foreach (var c in source.componentList.Skip(1))
            {
                if (c.isDestroyed) continue;
                var copy = (Component)SerializedCopy.CreateInstance(c.GetType());
                copy.gameObject = clone;
                clone.componentList.Add(copy);
                map[c] = copy;
            }
            foreach (var child in st.children)
            {
                var childClone = CloneShell(child.gameObject, map);
                childClone.transform.SetParent(t, false);
            }
            return clone;
        }

        /// <summary>The activeSelf that a clone takes once its fields are in place.</summary>
        internal bool pendingActiveSelf;

        internal void ApplyPendingActive()
        {
            activeSelfState = pendingActiveSelf;
            foreach (var child in transform.children) child.gameObject.ApplyPendingActive();
        }
    }
}
