// Stand-in for VolFx's VhsVol: the VHS post effect's volume component; holds its values.
using System;
using UnityEngine.Rendering;

namespace VolFx
{
    [Serializable]
    public sealed partial class VhsVol : VolumeComponent
    {
        public ClampedFloatParameter _weight = new ClampedFloatParameter(0f, 0f, 1f);
    }
}
