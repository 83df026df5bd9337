/*
 * Each time it is enabled outside play mode, builds a FenceOrderedExtension from the assigned
 * setup and container and attaches it to the Spline on this GameObject.
 */
using System.Collections.Generic;
using GeNa.Core;
using UnityEngine;

namespace DRIVE.TrackPaths
{
    [ExecuteInEditMode]
    public class FenceOrderedSetupHelper : MonoBehaviour
    {
        public FenceOrderedExtensionSetup fenceExtensionSetup;
        public Transform fenceContainer;

        private void OnEnable()
        {
            if (!Application.isPlaying)
            {
                var obj = ScriptableObject.CreateInstance("FenceOrderedExtension") as FenceOrderedExtension;
                obj.fenceSetup = fenceExtensionSetup;
                obj.updateRealtime = true;
                obj.fenceParent = fenceContainer.transform;
                // A new empty list goes in before the add, so re-enabling leaves exactly one fresh
                // extension instead of piling up copies.
                gameObject.GetComponent<Spline>().Extensions = new List<ExtensionEntry>();
                gameObject.GetComponent<Spline>().AddExtension(obj);
            }
        }
    }
}
