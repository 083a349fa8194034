// Stand-in for the Unity engine (UnityEngine): Color, Color32, HSV, ColorUtility, AnimationCurve and the seedable Random.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Serializable]
    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public Color(float r, float g, float b) : this(r, g, b, 1f) { }

        public static Color white => new Color(1f, 1f, 1f, 1f);
        public static Color black => new Color(0f, 0f, 0f, 1f);
        public static Color red => new Color(1f, 0f, 0f, 1f);
        public static Color yellow => new Color(1f, 0.921568632f, 0.0156862754f, 1f);

        public static Color Lerp(Color x, Color y, float t) => LerpUnclamped(x, y, Mathf.Clamp01(t));
        public static Color LerpUnclamped(Color x, Color y, float t) => new Color(x.r + (y.r - x.r) * t, x.g + (y.g - x.g) * t, x.b + (y.b - x.b) * t, x.a + (y.a - x.a) * t);

        /// <summary>Hue, saturation and value, each 0..1, of an RGB colour; a grey has hue 0 and black has value 0.</summary>
        public static void RGBToHSV(Color rgb, out float H, out float S, out float V)
        {
            float max = Math.Max(rgb.r, Math.Max(rgb.g, rgb.b));
            float span = max - Math.Min(rgb.r, Math.Min(rgb.g, rgb.b));
            V = max;
            S = max > 0f ? span / max : 0f;
            if (span == 0f) H = 0f;
            else if (max == rgb.r) H = (rgb.g - rgb.b) / span;
            else if (max == rgb.g) H = 2f + (rgb.b - rgb.r) / span;
            else H = 4f + (rgb.r - rgb.g) / span;
            H /= 6f;
            if (H < 0f) H += 1f;
        }

        public static Color HSVToRGB(float H, float S, float V) => HSVToRGB(H, S, V, true);

        /// <summary>An opaque colour from hue, saturation and value (each 0..1); hdr false clamps to 0..1.</summary>
        public static Color HSVToRGB(float H, float S, float V, bool hdr)
        {
            if (S == 0f || V == 0f) return new Color(V, V, V);
            var c = white;
            float h = H * 6f;
            int sector = (int)Math.Floor(h);
            float t = h - sector;
            float p = V * (1f - S), q = V * (1f - S * t), u = V * (1f - S * (1f - t));
            switch (sector)
            {
                case 0: case 6: c.r = V; c.g = u; c.b = p; break;
                case 1: c.r = q; c.g = V; c.b = p; break;
                case 2: c.r = p; c.g = V; c.b = u; break;
                case 3: c.r = p; c.g = q; c.b = V; break;
                case 4: c.r = u; c.g = p; c.b = V; break;
                default: c.r = V; c.g = p; c.b = q; break;
            }
            return hdr ? c : new Color(Mathf.Clamp01(c.r), Mathf.Clamp01(c.g), Mathf.Clamp01(c.b));
        }

        public static Color operator +(Color x, Color y) => new Color(x.r + y.r, x.g + y.g, x.b + y.b, x.a + y.a);
        public static Color operator -(Color x, Color y) => new Color(x.r - y.r, x.g - y.g, x.b - y.b, x.a - y.a);
        public static Color operator *(Color x, float d) => new Color(x.r * d, x.g * d, x.b * d, x.a * d);

        public override string ToString() => string.Format("RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
    }

    [Serializable]
    public struct Color32
    {
        public byte r;
        public byte g;
        public byte b;
        public byte a;

        public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }

        public static implicit operator Color32(Color c) => new Color32(ToByte(c.r), ToByte(c.g), ToByte(c.b), ToByte(c.a));
        public static implicit operator Color(Color32 c) => new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);

        private static byte ToByte(float f) => (byte)Math.Round(Mathf.Clamp01(f) * 255f);

        public override string ToString() => string.Format("RGBA({0}, {1}, {2}, {3})", r, g, b, a);
    }

    public static class ColorUtility
    {
        public static string ToHtmlStringRGB(Color color)
        {
            Color32 c = color;
            return string.Format("{0:X2}{1:X2}{2:X2}", c.r, c.g, c.b);
        }
    }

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
            this.time = time;
            this.value = value;
            this.inTangent = inTangent;
            this.outTangent = outTangent;
        }
    }

    /// <summary>Keys sorted by time; Hermite curve between keys from their tangents, clamped outside them.</summary>
    [Serializable]
    public class AnimationCurve
    {
        [SerializeField] private List<Keyframe> _keys = new List<Keyframe>();

        public AnimationCurve() { }
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        public Keyframe[] keys
        {
            get { return _keys.ToArray(); }
            set { _keys = new List<Keyframe>(); foreach (var k in value ?? new Keyframe[0]) AddKey(k); }
        }

        public Keyframe this[int index] => _keys[index];

        /// <summary>Inserts the key in time order; -1 when a key already has that time.</summary>
        public int AddKey(Keyframe key)
        {
            int i = 0;
            while (i < _keys.Count && _keys[i].time < key.time) i++;
            if (i < _keys.Count && _keys[i].time == key.time) return -1;
            _keys.Insert(i, key);
            return i;
        }

        public float Evaluate(float time)
        {
            int n = _keys.Count;
            if (n == 0) return 0f;
            if (time <= _keys[0].time) return _keys[0].value;
            if (time >= _keys[n - 1].time) return _keys[n - 1].value;
            int i = 1;
            while (_keys[i].time < time) i++;
            var k0 = _keys[i - 1];
            var k1 = _keys[i];
            float dt = k1.time - k0.time;
            if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent)) return k0.value;
            float t = (time - k0.time) / dt, t2 = t * t, t3 = t2 * t;
            return (2f * t3 - 3f * t2 + 1f) * k0.value + (t3 - 2f * t2 + t) * k0.outTangent * dt
                + (-2f * t3 + 3f * t2) * k1.value + (t3 - t2) * k1.inTangent * dt;
        }
    }

    /// <summary>
    /// The one generator of the whole game, a System.Random: the same seed gives the same sequence. Seeded from
    /// the clock at start and on Host.Reset.
    /// </summary>
    public static class Random
    {
        private static System.Random generator;
        private static int lastSeed;

        static Random() { Reset(); }

        /// <summary>Seeds from the clock, as a fresh engine start does.</summary>
        internal static void Reset() => InitState(Environment.TickCount ^ Guid.NewGuid().GetHashCode());

        /// <summary>
        /// A System.Random seeded with the same number gives a different sequence from Unity's
        /// generator, which is not System.Random, so seeded results repeat only within this stub,
        /// not against Unity.
        /// </summary>
        public static void InitState(int seed)
        {
            lastSeed = seed;
            generator = new System.Random(seed);
        }

        [Obsolete("Use InitState")]
        public static int seed
        {
            get { return lastSeed; }
            set { InitState(value); }
        }

        /// <summary>0..1, both ends included (2^24 even steps).</summary>
        public static float value => generator.Next(0x1000001) / (float)0x1000000;

        /// <summary>min..max, both ends included.</summary>
        public static float Range(float min, float max) => min + (max - min) * value;

        /// <summary>min..max-1 (max excluded); min when they are equal; max+1..min when min is the larger.</summary>
        public static int Range(int min, int max) => min <= max ? generator.Next(min, max) : min - generator.Next(min - max);

        public static Vector2 insideUnitCircle
        {
            get
            {
                float angle = value * 2f * Mathf.PI, radius = Mathf.Sqrt(value);
                return new Vector2(Mathf.Cos(angle) * radius, Mathf.Sin(angle) * radius);
            }
        }

        public static Vector3 insideUnitSphere
        {
            get
            {
                float z = Range(-1f, 1f), angle = value * 2f * Mathf.PI, r = Mathf.Sqrt(1f - z * z), scale = (float)Math.Pow(value, 1.0 / 3.0);
                return new Vector3(Mathf.Cos(angle) * r, Mathf.Sin(angle) * r, z) * scale;
            }
        }

        public static Color ColorHSV(float hueMin, float hueMax, float saturationMin, float saturationMax, float valueMin, float valueMax, float alphaMin, float alphaMax)
        {
            float h = Mathf.Lerp(hueMin, hueMax, value), s = Mathf.Lerp(saturationMin, saturationMax, value), v = Mathf.Lerp(valueMin, valueMax, value);
            var c = Color.HSVToRGB(h, s, v, true);
            c.a = Mathf.Lerp(alphaMin, alphaMax, value);
            return c;
        }
    }
}
