// Stand-in for Unity's UnityEngine.Transform: a real hierarchy (parent, children, sibling order,
// Find by path) with local and world position, rotation and scale.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public enum Space
    {
        World,
        Self,
    }

    public partial class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        private Transform parentTransform;
        private Vector3 localPositionValue = Vector3.zero;
        private Quaternion localRotationValue = Quaternion.identity;
        private Vector3 localScaleValue = Vector3.one;

        protected internal Transform() { }

        public Transform parent
        {
            get => parentTransform;
            set => SetParent(value, true);
        }

        public Transform root
        {
            get
            {
                var t = this;
                while (t.parentTransform != null) t = t.parentTransform;
                return t;
            }
        }

        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

        public void SetParent(Transform p) => SetParent(p, true);

        /// <summary>Keeps the world pose when worldPositionStays; runs OnEnable or OnDisable where the
        /// move changes whether objects are active in the hierarchy.</summary>
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == parentTransform) return;
            if (p != null && p.IsChildOf(this))
            {
                Debug.LogError("Cannot set the parent of a transform to itself or one of its children.");
                return;
            }
            var worldPos = position;
            var worldRot = rotation;
            var worldScale = lossyScale;
            var wasActive = gameObject.activeInHierarchy;
            var oldScene = root.gameObject.sceneData;

            if (parentTransform != null) parentTransform.children.RemoveRef(this);
            else SceneRegistry.RemoveRoot(gameObject);

            parentTransform = p;
            if (p != null) p.children.Add(this);
            else SceneRegistry.AddRoot(gameObject, oldScene ?? SceneRegistry.Active);

            if (worldPositionStays)
            {
                position = worldPos;
                rotation = worldRot;
                var parentScale = p != null ? p.lossyScale : Vector3.one;
                localScale = new Vector3(Div(worldScale.x, parentScale.x), Div(worldScale.y, parentScale.y), Div(worldScale.z, parentScale.z));
            }

            var nowActive = gameObject.activeInHierarchy;
            if (wasActive != nowActive) Lifecycle.HierarchyActivationChanged(gameObject, nowActive);
        }

        private static float Div(float a, float b) => b == 0f ? a : a / b;

        public bool IsChildOf(Transform p)
        {
            for (var t = this; t != null; t = t.parentTransform)
            {
                if (t == p) return true;
            }
            return false;
        }

        /// <summary>A child by name, or a descendant by a path such as "a/b".</summary>
        public Transform Find(string n)
        {
            var current = this;
            foreach (var part in n.Split('/'))
            {
                if (part.Length == 0) continue;
                current = current.children.FirstOrDefault(c => c.name == part);
                if (current == null) return null;
            }
            return current;
        }

        public void SetSiblingIndex(int index)
        {
            if (parentTransform == null)
            {
                SceneRegistry.SetRootIndex(gameObject, index);
                return;
            }
            var list = parentTransform.children;
            list.RemoveRef(this);
            list.Insert(Mathf.Clamp(index, 0, list.Count), this);
        }

        public void SetAsFirstSibling() => SetSiblingIndex(0);

        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        #region Pose

        public Vector3 localPosition
        {
            get => localPositionValue;
            set => localPositionValue = value;
        }

        public Quaternion localRotation
        {
            get => localRotationValue;
            set => localRotationValue = Quaternion.Normalize(value);
        }

        public Vector3 localScale
        {
            get => localScaleValue;
            set => localScaleValue = value;
        }

        public Vector3 localEulerAngles
        {
            get => localRotationValue.eulerAngles;
            set => localRotation = Quaternion.Euler(value);
        }

        public Vector3 position
        {
            get => parentTransform == null ? localPositionValue : parentTransform.TransformPoint(localPositionValue);
            set => localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parentTransform == null ? localRotationValue : parentTransform.rotation * localRotationValue;
            set => localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
        }

        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value);
        }

        /// <summary>
        /// Multiplies each ancestor's local scale axis by axis and ignores rotation. Unity instead
        /// derives lossyScale from the full world matrix, so its value differs when a rotated child
        /// sits under a parent scaled unevenly. For example, a parent scaled (2, 1, 1) with a child
        /// turned 90° about y gives (2, 1, 1) here, where Unity gives about (1, 1, 2).
        /// </summary>
        public Vector3 lossyScale => parentTransform == null ? localScaleValue : Vector3.Scale(parentTransform.lossyScale, localScaleValue);

        public Vector3 forward
        {
            get => rotation * Vector3.forward;
            set => rotation = Quaternion.LookRotation(value);
        }

        public Vector3 right => rotation * Vector3.right;

        public Vector3 up => rotation * Vector3.up;

        public void SetPositionAndRotation(Vector3 position, Quaternion rotation)
        {
            this.position = position;
            this.rotation = rotation;
        }

        /// <summary>
        /// Applies one axis-aligned scale (lossyScale) and then the world rotation, so no skew ever
        /// appears. Unity's TransformPoint uses the full localToWorld matrix, which does skew
        /// points under a rotated child of an unevenly scaled parent; InverseTransformPoint below
        /// differs from Unity in the same way.
        /// </summary>
        public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var local = Quaternion.Inverse(rotation) * (p - position);
            var s = lossyScale;
            return new Vector3(Div(local.x, s.x), Div(local.y, s.y), Div(local.z, s.z));
        }

        public Vector3 TransformDirection(Vector3 direction) => rotation * direction;

        public void Translate(Vector3 translation) => Translate(translation, Space.Self);

        public void Translate(Vector3 translation, Space relativeTo)
        {
            position += relativeTo == Space.World ? translation : TransformDirection(translation);
        }

        public void Rotate(Vector3 eulers, Space relativeTo = Space.Self)
        {
            var q = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self) localRotation = localRotation * q;
            else rotation = q * rotation;
        }

        public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo = Space.Self)
            => Rotate(new Vector3(xAngle, yAngle, zAngle), relativeTo);

        public void Rotate(Vector3 axis, float angle, Space relativeTo = Space.Self)
        {
            if (relativeTo == Space.Self) localRotation = localRotation * Quaternion.AngleAxis(angle, axis);
            else rotation = Quaternion.AngleAxis(angle, axis) * rotation;
        }

        public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);

        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            var direction = worldPosition - position;
            if (direction != Vector3.zero) rotation = Quaternion.LookRotation(direction, worldUp);
        }

        #endregion

        internal void CopyLocalState(Transform other)
        {
            localPositionValue = other.localPositionValue;
            localRotationValue = other.localRotationValue;
            localScaleValue = other.localScaleValue;
            CopyExtraState(other);
        }

        internal virtual void CopyExtraState(Transform other) { }

        /// <summary>Puts another transform in this one's place, as Unity does when a RectTransform is
        /// added to an object that has a plain Transform.</summary>
        internal void ReplaceWith(Transform replacement)
        {
            var go = gameObject;
            replacement.gameObject = go;
            replacement.CopyLocalState(this);
            replacement.parentTransform = parentTransform;
            if (parentTransform != null)
            {
                var i = parentTransform.children.IndexOfRef(this);
                parentTransform.children[i] = replacement;
            }
            foreach (var child in children)
            {
                child.parentTransform = replacement;
                replacement.children.Add(child);
            }
            children.Clear();
            go.componentList[0] = replacement;
            isDestroyed = true;
        }
    }
}
