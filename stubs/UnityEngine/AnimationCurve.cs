// Stand-in for UnityEngine.AnimationCurve: keys with tangents, Hermite between keys, clamped outside
// them.
using System;

namespace UnityEngine
{
    [Serializable]
    internal struct Keyframe
    {
        public float time, value, inTangent, outTangent;

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time;
            this.value = value;
            this.inTangent = inTangent;
            this.outTangent = outTangent;
        }
    }

    [Serializable]
    public class AnimationCurve
    {
        [SerializeField] Keyframe[] m_Keys = new Keyframe[0];

        /// <summary>
        /// Internal here, unlike Unity's public AnimationCurve(params Keyframe[]) constructor.
        /// </summary>
        internal AnimationCurve(params Keyframe[] keys) { m_Keys = keys; }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd)
                return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f));
            float tangent = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, tangent), new Keyframe(timeEnd, valueEnd, tangent, 0f));
        }

        public float Evaluate(float time)
        {
            Keyframe[] keys = m_Keys;
            if (keys.Length == 0)
                return 0f;
            if (time <= keys[0].time)
                return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
            {
                Keyframe a = keys[i - 1], b = keys[i];
                if (time > b.time)
                    continue;
                float dt = b.time - a.time;
                if (dt <= 0f || float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent))
                    return a.value;
                float s = (time - a.time) / dt, s2 = s * s, s3 = s2 * s;
                return (2f * s3 - 3f * s2 + 1f) * a.value + (s3 - 2f * s2 + s) * dt * a.outTangent
                    + (-2f * s3 + 3f * s2) * b.value + (s3 - s2) * dt * b.inTangent;
            }
            // Past the last key the value is held, like Unity's default clamping, but Unity's
            // preWrapMode and postWrapMode (such as loop and ping-pong) are absent.
            return keys[keys.Length - 1].value;
        }
    }
}
