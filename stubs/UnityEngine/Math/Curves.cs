// Stand-in for Unity's Keyframe, AnimationCurve and Gradient (UnityEngine): keyed curves and colour ramps evaluated over time.
using System;
using System.Linq;

namespace UnityEngine
{
    [Serializable]
    public struct Keyframe
    {
        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent;
        }

        public float time { get; set; }
        public float value { get; set; }
        public float inTangent { get; set; }
        public float outTangent { get; set; }
    }

    [Serializable]
    public class AnimationCurve
    {
        Keyframe[] m_Keys = Array.Empty<Keyframe>();

        public AnimationCurve() { }
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        // Copies in and out, kept sorted by time.
        public Keyframe[] keys
        {
            get => (Keyframe[])m_Keys.Clone();
            set => m_Keys = value == null ? Array.Empty<Keyframe>() : value.OrderBy(k => k.time).ToArray();
        }

        public int length => m_Keys.Length;
        public Keyframe this[int index] => m_Keys[index];

        // Cubic Hermite between neighbouring keys; held at the end values outside the keyed range.
        // An infinite tangent makes the segment a step that holds the left key's value.
        public float Evaluate(float time)
        {
            // This curve has no pre- or post-wrap modes, so times outside the keys always hold the
            // end values. Unity's curve can also loop or ping-pong by its wrap modes.
            int n = m_Keys.Length;
            if (n == 0) return 0f;
            if (time <= m_Keys[0].time) return m_Keys[0].value;
            if (time >= m_Keys[n - 1].time) return m_Keys[n - 1].value;
            int i = 0;
            while (time >= m_Keys[i + 1].time) i++;
            Keyframe k0 = m_Keys[i], k1 = m_Keys[i + 1];
            float dt = k1.time - k0.time;
            if (dt <= 0f || float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent)) return k0.value;
            float s = (time - k0.time) / dt, s2 = s * s, s3 = s2 * s;
            float h00 = 2f * s3 - 3f * s2 + 1f, h10 = s3 - 2f * s2 + s, h01 = -2f * s3 + 3f * s2, h11 = s3 - s2;
            return h00 * k0.value + h10 * dt * k0.outTangent + h01 * k1.value + h11 * dt * k1.inTangent;
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            float slope = timeEnd == timeStart ? 0f : (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, slope), new Keyframe(timeEnd, valueEnd, slope, 0f));
        }
    }

    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    public enum GradientMode { Blend = 0, Fixed = 1 }

    [Serializable]
    public class Gradient
    {
        GradientColorKey[] m_ColorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        GradientAlphaKey[] m_AlphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        public GradientMode mode { get; set; } = GradientMode.Blend;

        /// <summary>
        /// Any number of keys is kept here. Unity's Gradient holds at most eight colour keys and
        /// eight alpha keys.
        /// </summary>
        public GradientColorKey[] colorKeys
        {
            get => (GradientColorKey[])m_ColorKeys.Clone();
            set => m_ColorKeys = (value ?? Array.Empty<GradientColorKey>()).OrderBy(k => k.time).ToArray();
        }

        public GradientAlphaKey[] alphaKeys
        {
            get => (GradientAlphaKey[])m_AlphaKeys.Clone();
            set => m_AlphaKeys = (value ?? Array.Empty<GradientAlphaKey>()).OrderBy(k => k.time).ToArray();
        }

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            this.colorKeys = colorKeys;
            this.alphaKeys = alphaKeys;
        }

        // Colour keys give r, g, b and alpha keys give a; time is clamped to 0..1.
        public Color Evaluate(float time)
        {
            time = Mathf.Clamp01(time);
            Color c = Sample(m_ColorKeys, k => k.time, k => k.color, Color.white, time);
            float a = Sample(m_AlphaKeys, k => k.time, k => new Color(k.alpha, 0f, 0f), Color.white, time).r;
            return new Color(c.r, c.g, c.b, a);
        }

        Color Sample<T>(T[] keys, Func<T, float> timeOf, Func<T, Color> colorOf, Color fallback, float t)
        {
            if (keys.Length == 0) return fallback;
            if (t <= timeOf(keys[0])) return colorOf(keys[0]);
            for (int i = 1; i < keys.Length; i++)
            {
                float t1 = timeOf(keys[i]);
                if (t > t1) continue;
                if (mode == GradientMode.Fixed) return colorOf(keys[i]);
                float t0 = timeOf(keys[i - 1]);
                return Color.LerpUnclamped(colorOf(keys[i - 1]), colorOf(keys[i]), t1 > t0 ? (t - t0) / (t1 - t0) : 1f);
            }
            return colorOf(keys[^1]);
        }
    }
}
