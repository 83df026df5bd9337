// Stand-in for Cinemachine 2's virtual cameras (CinemachineVirtualCameraBase,
// CinemachineVirtualCamera, CinemachineFreeLook) and the CinemachineCameraOffset extension: they
// hold their priority, lens, axes and offset; nothing drives a camera from them.
using System;
using UnityEngine;

namespace Cinemachine
{
    public abstract partial class CinemachineVirtualCameraBase : MonoBehaviour
    {
        public int Priority { get; set; } = 10;
    }

    public partial class CinemachineVirtualCamera : CinemachineVirtualCameraBase
    {
        public LensSettings m_Lens = LensSettings.Default;
    }

    public partial class CinemachineFreeLook : CinemachineVirtualCameraBase
    {
        public LensSettings m_Lens = LensSettings.Default;
        public AxisState m_XAxis;
        public AxisState m_YAxis = new AxisState { Value = 0.5f };
    }

    public abstract partial class CinemachineExtension : MonoBehaviour
    {
    }

    public partial class CinemachineCameraOffset : CinemachineExtension
    {
        public Vector3 m_Offset = Vector3.zero;
    }

    /// <summary>A virtual camera's lens.</summary>
    [Serializable]
    public partial struct LensSettings
    {
        internal static LensSettings Default => new LensSettings { FieldOfView = 40f };

        public float FieldOfView;
        public float Dutch;
    }

    /// <summary>One input axis of a free-look camera.</summary>
    [Serializable]
    public partial struct AxisState
    {
        public float Value;
    }
}
