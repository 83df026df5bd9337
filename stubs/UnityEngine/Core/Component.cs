// Stand-in for Unity's UnityEngine.Component: the part of a GameObject that scripts and engine
// parts derive from, with the GameObject's lookups.
using System;

namespace UnityEngine
{
    public partial class Component : Object
    {
        /// <summary>Set by GameObject when the component is added.</summary>
        internal GameObject attachedObject;

        public GameObject gameObject
        {
            get => attachedObject;
            internal set => attachedObject = value;
        }

        public Transform transform => attachedObject?.transform;

        public string tag
        {
            get => attachedObject.tag;
            set => attachedObject.tag = value;
        }

        internal override string GetName() => attachedObject != null ? attachedObject.name : base.GetName();
        internal override void SetName(string value)
        {
            if (attachedObject != null) attachedObject.name = value;
            else base.SetName(value);
        }

        public bool CompareTag(string tag) => attachedObject.CompareTag(tag);

        public T GetComponent<T>() => attachedObject.GetComponent<T>();
        public Component GetComponent(Type type) => attachedObject.GetComponent(type);
        public bool TryGetComponent<T>(out T component) => attachedObject.TryGetComponent(out component);
        public T[] GetComponents<T>() => attachedObject.GetComponents<T>();
        public Component[] GetComponents(Type type) => attachedObject.GetComponents(type);
        public T GetComponentInChildren<T>() => attachedObject.GetComponentInChildren<T>();
        public T GetComponentInChildren<T>(bool includeInactive) => attachedObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>() => attachedObject.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => attachedObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => attachedObject.GetComponentInParent<T>();
        public T GetComponentInParent<T>(bool includeInactive) => attachedObject.GetComponentInParent<T>(includeInactive);
        public T[] GetComponentsInParent<T>(bool includeInactive = false) => attachedObject.GetComponentsInParent<T>(includeInactive);

        internal override void DestroyNow()
        {
            if (isDestroyed) return;
            if (this is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                return;
            }
            StandIn.Lifecycle.DestroyComponent(this);
        }
    }

    public partial class Behaviour : Component
    {
        private bool enabledState = true;

        /// <summary>Changing it runs OnEnable or OnDisable when the object is active.</summary>
        public bool enabled
        {
            get => enabledState;
            set
            {
                if (enabledState == value) return;
                enabledState = value;
                StandIn.Lifecycle.EnabledChanged(this);
            }
        }

        public bool isActiveAndEnabled => !isDestroyed && enabledState && attachedObject != null && attachedObject.activeInHierarchy;
    }
}
