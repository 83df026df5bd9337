using UnityEngine;

namespace Art.Art_Rendering.RW.Scripts
{
    [System.Serializable]
    public class VolumetricLightScatteringSettings
    {
        [Header("Properties")] // Header sets the title of the inspector group.
        [Range(0, 1)]public float resolutionScale = 0.5f;
        [Range(0, 1)]public float intensity = 1;
        [Range(0, 1)]public float blurWidth = 0.85f;
    }
}
