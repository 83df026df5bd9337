/*
 * Sets a window's local Z and measures how deep its transform hierarchy reaches along Z.
 */
using System.Linq;
using UnityEngine;

namespace DRIVE.UI.Core {
    public class AlignZ : MonoBehaviour {
        public void SetZ(float z) => transform.localPosition = new Vector3(transform.localPosition.x,
            transform.localPosition.y,
            z);

        public float GetThickness() {
            // An unattached window logs an error and reports zero thickness.
            if (transform.parent == null) {
                Debug.LogErrorFormat("Window {0} not attached.", gameObject.name);
                return 0f;
            }

            // Takes the smallest world Z over this object and its descendants, scales forward by
            // it and maps that point into local space. The absolute local Z is the thickness, and
            // a NaN result becomes zero.
            var thickness = Mathf.Abs(transform.InverseTransformPoint(Vector3.forward *
                                                                     GetComponentsInChildren<Transform>()
                                                                        .Min(t => t.position.z)).z);
            if (!float.IsNaN(thickness)) return thickness;

            return 0f;
        }
    }
}
