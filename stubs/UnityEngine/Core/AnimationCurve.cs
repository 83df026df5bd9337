// Stand-in for Unity's UnityEngine.AnimationCurve: keys evaluated as cubic Hermite segments.
using System;
using System.Linq;

namespace UnityEngine
{
    [Serializable]
    public partial struct Keyframe
    {
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;

        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }
        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent;
        }
    }

    [Serializable]
    public partial class AnimationCurve
    {
        [SerializeField] private Keyframe[] m_Keys;

        public AnimationCurve(params Keyframe[] keys) { m_Keys = (keys ?? new Keyframe[0]).OrderBy(k => k.time).ToArray(); }
        /// <summary>What an unedited inspector gives a curve field (Inspector makes it by reflection).</summary>
        public AnimationCurve() : this(new Keyframe[0]) { }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd) return new AnimationCurve(new Keyframe(timeStart, valueStart));
            var tangent = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, tangent), new Keyframe(timeEnd, valueEnd, tangent, 0f));
        }

        /// <summary>Clamped outside the first and last keys, as the default wrap mode does.</summary>
        public float Evaluate(float time)
        {
            if (m_Keys.Length == 0) return 0f;
            if (time <= m_Keys[0].time) return m_Keys[0].value;
            var last = m_Keys[m_Keys.Length - 1];
            if (time >= last.time) return last.value;
            for (var i = 0; i < m_Keys.Length - 1; i++)
            {
                var a = m_Keys[i];
                var b = m_Keys[i + 1];
                if (time > b.time) continue;
                var dt = b.time - a.time;
                if (dt <= 0f) return b.value;
                var t = (time - a.time) / dt;
                var t2 = t * t;
                var t3 = t2 * t;
                // Always uses the unweighted cubic Hermite blend of the two keys' values and
                // tangents; Unity's keyframes can also carry in and out weights that reshape a
                // segment, which this stub neither stores nor applies.
                return (2f * t3 - 3f * t2 + 1f) * a.value + (t3 - 2f * t2 + t) * a.outTangent * dt
                    + (-2f * t3 + 3f * t2) * b.value + (t3 - t2) * b.inTangent * dt;
            }
            return last.value;
        }
    }
}
