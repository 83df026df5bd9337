// Stand-in for the Universal Render Pipeline (UnityEngine.Rendering.Universal): its post-process
// volume components and the decal projector hold the values set on them; nothing is rendered.
using System;

namespace UnityEngine.Rendering.Universal
{
    /// <summary>A post-process volume component that the pipeline asks whether to run.</summary>
    public partial interface IPostProcessComponent
    {
        bool IsActive();
        bool IsTileCompatible();
    }

    [Serializable]
    public sealed partial class ChromaticAberration : VolumeComponent
    {
        public ClampedFloatParameter intensity = new ClampedFloatParameter(0f, 0f, 1f);
    }

    [Serializable]
    public sealed partial class DepthOfField : VolumeComponent
    {
        public MinFloatParameter focusDistance = new MinFloatParameter(10f, 0.1f);
        public ClampedFloatParameter aperture = new ClampedFloatParameter(5.6f, 1f, 32f);
    }

    [Serializable]
    public sealed partial class ColorAdjustments : VolumeComponent
    {
        public FloatParameter postExposure = new FloatParameter(0f);
        public ClampedFloatParameter contrast = new ClampedFloatParameter(0f, -100f, 100f);
        public ClampedFloatParameter saturation = new ClampedFloatParameter(0f, -100f, 100f);
    }

    public partial class DecalProjector : MonoBehaviour
    {
        public Vector3 size { get; set; } = new Vector3(1f, 1f, 1f);
        public float drawDistance { get; set; } = 1000f;
    }
}
