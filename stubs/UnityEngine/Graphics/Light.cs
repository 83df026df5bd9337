// Stand-in for Unity's UnityEngine.Light: holds the values set on it; lights nothing.
namespace UnityEngine
{
    public sealed partial class Light : Behaviour
    {
        private float[] shadowCullDistances = new float[32];

        public float shadowStrength { get; set; } = 1f;

        /// <summary>Per-layer shadow cull distances; a copy of the 32 values is kept.</summary>
        public float[] layerShadowCullDistances
        {
            get => (float[])shadowCullDistances.Clone();
            set
            {
                if (value == null || value.Length != 32)
                {
                    Debug.LogError("Array needs to contain exactly 32 floats for layerShadowCullDistances.");
                    return;
                }
                shadowCullDistances = (float[])value.Clone();
            }
        }
    }
}
