/*
 * Whenever it is enabled outside play mode, builds a FenceExtension from the assigned setup and
 * container and hooks it onto the Spline on this GameObject.
 */
using System.Collections.Generic;
using GeNa.Core;
using UnityEngine;

namespace DRIVE.TrackPaths
{
    [ExecuteInEditMode]
    public class FenceSetupHelper : MonoBehaviour
    {
        public FenceExtensionSetup fenceExtensionSetup;
        public Transform fenceContainer;

        private void OnEnable()
        {
            if (!Application.isPlaying)
            {
                var obj = ScriptableObject.CreateInstance("FenceExtension") as FenceExtension;
                obj.fenceSetup = fenceExtensionSetup;
                obj.updateRealtime = true;
                obj.fenceParent = fenceContainer.transform;
                // Swapping in a new empty list first means repeated enables do not stack extra
                // extensions on the Spline.
                gameObject.GetComponent<Spline>().Extensions = new List<ExtensionEntry>();
                gameObject.GetComponent<Spline>().AddExtension(obj);
            }
        }
    }
}
