// Stand-in for Unity's UnityEngine.Object: names, ids, Unity's null rule (a destroyed object
// equals null and is false), Destroy at the end of the frame, DestroyImmediate at once,
// Instantiate as a copy of an object with its children and serialized fields, and the scene
// searches.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine
{
    [Serializable]
    public partial class Object
    {
        private static int nextInstanceId = 1;

        private readonly int instanceId = nextInstanceId++;
        private string objectName = "";

        /// <summary>Set once the object is destroyed; from then on it compares equal to null.</summary>
        internal bool isDestroyed;

        public string name
        {
            get => GetName();
            set => SetName(value);
        }

        internal virtual string GetName() => objectName;
        internal virtual void SetName(string value) => objectName = value ?? "";

        public override string ToString() => $"{name} ({GetType().FullName})";

        public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNullLike(this);

        public override int GetHashCode() => instanceId;

        private static bool IsNullLike(Object o) => ReferenceEquals(o, null) || o.isDestroyed;

        public static bool operator ==(Object x, Object y)
        {
            var xNull = IsNullLike(x);
            var yNull = IsNullLike(y);
            if (xNull || yNull) return xNull && yNull;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) => !(x == y);

        public static implicit operator bool(Object exists) => !IsNullLike(exists);

        #region Destroy

        /// <summary>Takes effect at the end of the frame, or t seconds of game time later.</summary>
        public static void Destroy(Object obj, float t = 0f)
        {
            if (IsNullLike(obj)) return;
            EngineLoop.ScheduleDestroy(obj, t);
        }

        /// <summary>
        /// allowDestroyingAssets is ignored in this stub; Unity refuses to destroy a persistent
        /// asset unless it is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets = false)
        {
            if (IsNullLike(obj)) return;
            obj.DestroyNow();
        }

        /// <summary>Assets and other objects outside a scene are only marked.</summary>
        internal virtual void DestroyNow()
        {
            isDestroyed = true;
        }

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null) return;
            SceneRegistry.MoveToDontDestroyOnLoad(go.transform.root.gameObject);
        }

        #endregion

        #region Instantiate

        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => Instantiate(original, parent, false);

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
            => (T)Instantiate((Object)original, parent, worldPositionStays);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
            => (T)Instantiate((Object)original, position, rotation);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
            => (T)Instantiate((Object)original, position, rotation, parent);

        public static Object Instantiate(Object original) => Clone(original, null, false, null, null);

        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
            => Clone(original, parent, instantiateInWorldSpace, null, null);

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
            => Clone(original, null, true, position, rotation);

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent)
            => Clone(original, parent, true, position, rotation);

        private static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (IsNullLike(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }

            GameObject sourceObject = original as GameObject ?? (original as Component)?.gameObject;
            if (sourceObject == null)
            {
                // An asset such as a ScriptableObject: a copy of its serialized fields.
                var copy = (Object)SerializedCopy.CreateInstance(original.GetType());
                SerializedCopy.CopyFields(original, copy, new Dictionary<Object, Object>());
                copy.name = original.name + "(Clone)";
                return copy;
            }

            var clone = GameObject.CloneHierarchy(sourceObject, parent, worldPositionStays, position, rotation);
            clone.name = sourceObject.name + "(Clone)";
            if (original is GameObject) return clone;
            var index = sourceObject.componentList.IndexOfRef((Component)original);
            return clone.componentList[index];
        }

        #endregion

        #region Find

        public static T FindObjectOfType<T>() where T : Object => FindObjectOfType<T>(false);

        public static T FindObjectOfType<T>(bool includeInactive) where T : Object
            => SceneRegistry.FindComponents(typeof(T), includeInactive).OfType<T>().FirstOrDefault();

        public static Object FindObjectOfType(Type type) => FindObjectOfType(type, false);

        public static Object FindObjectOfType(Type type, bool includeInactive)
            => SceneRegistry.FindComponents(type, includeInactive).FirstOrDefault();

        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType<T>(false);

        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object
            => SceneRegistry.FindComponents(typeof(T), includeInactive).OfType<T>().ToArray();

        public static T FindFirstObjectByType<T>() where T : Object => FindObjectOfType<T>(false);

        public static T FindAnyObjectByType<T>() where T : Object => FindObjectOfType<T>(false);

        #endregion
    }
}
