// Stand-in for the engine's AnimationCurve and Keyframe: a curve through keyframes, evaluated with cubic Hermite
// interpolation between neighbouring keys (out tangent of the left key, in tangent of the right one) and clamped to
// the first and last key outside them. A curve with no keys evaluates to 0, as in the engine.
using System;
using System.Linq;

namespace UnityEngine
{
    [Serializable]
    public struct Keyframe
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
    public class AnimationCurve
    {
        [SerializeField] Keyframe[] keyframes = new Keyframe[0];

        public AnimationCurve() { }
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        /// <summary> The keys, sorted by time. </summary>
        public Keyframe[] keys
        {
            get => (Keyframe[])keyframes.Clone();
            set => keyframes = (value ?? new Keyframe[0]).OrderBy(k => k.time).ToArray();
        }

        /// <summary> An S-curve from (timeStart, valueStart) to (timeEnd, valueEnd) with flat tangents at both ends. </summary>
        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
            => new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));

        public float Evaluate(float time)
        {
            if (keyframes.Length == 0) return 0f;
            if (time <= keyframes[0].time) return keyframes[0].value;
            Keyframe last = keyframes[keyframes.Length - 1];
            if (time >= last.time) return last.value;

            int i = 1;
            while (keyframes[i].time < time) i++;
            Keyframe a = keyframes[i - 1], b = keyframes[i];
            float dt = b.time - a.time;
            if (dt <= 0f) return b.value;
            float s = (time - a.time) / dt, s2 = s * s, s3 = s2 * s;
            return (2f * s3 - 3f * s2 + 1f) * a.value + (s3 - 2f * s2 + s) * dt * a.outTangent
                + (-2f * s3 + 3f * s2) * b.value + (s3 - s2) * dt * b.inTangent;
        }
    }
}
