// Stand-in for the Unity engine's animation curve and keyframe types (plain math, written for this project).
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Keyframe
    {
        public float time, value, inTangent, outTangent;

        public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
    }

    public class AnimationCurve
    {
        private readonly List<Keyframe> list = new List<Keyframe>();

        public AnimationCurve(params Keyframe[] keys)
        {
            list.AddRange(keys);
            list.Sort((p, q) => p.time.CompareTo(q.time));
        }

        public float Evaluate(float time)
        {
            int n = list.Count;
            if (n == 0) return 0f;
            if (n == 1 || time <= list[0].time) return list[0].value;
            if (time >= list[n - 1].time) return list[n - 1].value;
            int i = 1;
            while (list[i].time < time) i++;
            Keyframe k0 = list[i - 1], k1 = list[i];
            float dt = k1.time - k0.time;
            if (dt <= 0f) return k1.value;
            float t = (time - k0.time) / dt, t2 = t * t, t3 = t2 * t;
            float h00 = 2f * t3 - 3f * t2 + 1f, h10 = t3 - 2f * t2 + t, h01 = -2f * t3 + 3f * t2, h11 = t3 - t2;
            return h00 * k0.value + h10 * dt * k0.outTangent + h01 * k1.value + h11 * dt * k1.inTangent;
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            float s = timeEnd != timeStart ? (valueEnd - valueStart) / (timeEnd - timeStart) : 0f;
            return new AnimationCurve(new Keyframe(timeStart, valueStart, s, s), new Keyframe(timeEnd, valueEnd, s, s));
        }
    }
}
