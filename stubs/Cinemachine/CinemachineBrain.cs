// Stand-in for Cinemachine 2's CinemachineBrain: holds its blend and update settings; it moves no
// camera.
using System;
using UnityEngine;

namespace Cinemachine
{
    public partial class CinemachineBrain : MonoBehaviour
    {
        public enum UpdateMethod
        {
            SmartUpdate = 2,
        }

        public bool m_IgnoreTimeScale;
        public UpdateMethod m_UpdateMethod = UpdateMethod.SmartUpdate;
        public CinemachineBlendDefinition m_DefaultBlend =
            new CinemachineBlendDefinition(CinemachineBlendDefinition.Style.EaseInOut, 2f);
    }

    /// <summary>How the brain blends from one camera to the next.</summary>
    [Serializable]
    public partial struct CinemachineBlendDefinition
    {
        public enum Style
        {
            Cut = 0,
            EaseInOut = 1,
        }

        public Style m_Style;
        public float m_Time;

        public CinemachineBlendDefinition(Style style, float time)
        {
            m_Style = style;
            m_Time = time;
        }
    }
}
