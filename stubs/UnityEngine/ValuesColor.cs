// Stand-in for UnityEngine's colour value types (Color, Color32, Gradient and its keys):
// plain C# computing for real, in-process; not Unity's code.
using System;
using System.Globalization;

namespace UnityEngine
{
    [Serializable]
    public struct Color : IEquatable<Color>
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public Color(float r, float g, float b)
            : this(r, g, b, 1f)
        {
        }

        public static Color red => new Color(1f, 0f, 0f, 1f);
        public static Color green => new Color(0f, 1f, 0f, 1f);
        public static Color blue => new Color(0f, 0f, 1f, 1f);
        public static Color white => new Color(1f, 1f, 1f, 1f);
        public static Color black => new Color(0f, 0f, 0f, 1f);
        public static Color yellow => new Color(1f, 0.92156863f, 0.015686275f, 1f);
        public static Color cyan => new Color(0f, 1f, 1f, 1f);
        public static Color magenta => new Color(1f, 0f, 1f, 1f);
        public static Color gray => new Color(0.5f, 0.5f, 0.5f, 1f);
        public static Color grey => new Color(0.5f, 0.5f, 0.5f, 1f);
        public static Color clear => new Color(0f, 0f, 0f, 0f);

        public float grayscale => 0.299f * r + 0.587f * g + 0.114f * b;
        public float maxColorComponent => Mathf.Max(Mathf.Max(r, g), b);

        public float this[int index]
        {
            get
            {
                switch (index)
                {
                    case 0: return r;
                    case 1: return g;
                    case 2: return b;
                    case 3: return a;
                    default: throw new IndexOutOfRangeException("Invalid Color index(" + index + ")!");
                }
            }
            set
            {
                switch (index)
                {
                    case 0: r = value; break;
                    case 1: g = value; break;
                    case 2: b = value; break;
                    case 3: a = value; break;
                    default: throw new IndexOutOfRangeException("Invalid Color index(" + index + ")!");
                }
            }
        }

        public static Color Lerp(Color a, Color b, float t)
        {
            t = Mathf.Clamp01(t);
            return LerpUnclamped(a, b, t);
        }

        public static Color LerpUnclamped(Color a, Color b, float t)
        {
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }

        public static Color operator +(Color a, Color b) => new Color(a.r + b.r, a.g + b.g, a.b + b.b, a.a + b.a);
        public static Color operator -(Color a, Color b) => new Color(a.r - b.r, a.g - b.g, a.b - b.b, a.a - b.a);
        public static Color operator *(Color a, Color b) => new Color(a.r * b.r, a.g * b.g, a.b * b.b, a.a * b.a);
        public static Color operator *(Color a, float b) => new Color(a.r * b, a.g * b, a.b * b, a.a * b);
        public static Color operator *(float b, Color a) => new Color(a.r * b, a.g * b, a.b * b, a.a * b);
        public static Color operator /(Color a, float b) => new Color(a.r / b, a.g / b, a.b / b, a.a / b);

        // Unity compares colours approximately, like Vector4.
        public static bool operator ==(Color lhs, Color rhs) => (Vector4)lhs == (Vector4)rhs;
        public static bool operator !=(Color lhs, Color rhs) => !(lhs == rhs);

        public static implicit operator Vector4(Color c) => new Vector4(c.r, c.g, c.b, c.a);
        public static implicit operator Color(Vector4 v) => new Color(v.x, v.y, v.z, v.w);

        public bool Equals(Color other) => r.Equals(other.r) && g.Equals(other.g) && b.Equals(other.b) && a.Equals(other.a);
        public override bool Equals(object other) => other is Color c && Equals(c);
        public override int GetHashCode() => HashCode.Combine(r, g, b, a);

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
        }
    }

    [Serializable]
    public struct Color32 : IEquatable<Color32>
    {
        public byte r;
        public byte g;
        public byte b;
        public byte a;

        public Color32(byte r, byte g, byte b, byte a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        private static byte ToByte(float value) => (byte)Math.Round(Mathf.Clamp01(value) * 255f);

        public static implicit operator Color32(Color c) => new Color32(ToByte(c.r), ToByte(c.g), ToByte(c.b), ToByte(c.a));
        public static implicit operator Color(Color32 c) => new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);

        public static Color32 Lerp(Color32 a, Color32 b, float t)
        {
            t = Mathf.Clamp01(t);
            return new Color32(
                (byte)(a.r + (b.r - a.r) * t),
                (byte)(a.g + (b.g - a.g) * t),
                (byte)(a.b + (b.b - a.b) * t),
                (byte)(a.a + (b.a - a.a) * t));
        }

        public bool Equals(Color32 other) => r == other.r && g == other.g && b == other.b && a == other.a;
        public override bool Equals(object other) => other is Color32 c && Equals(c);
        public override int GetHashCode() => HashCode.Combine(r, g, b, a);

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "RGBA({0}, {1}, {2}, {3})", r, g, b, a);
        }
    }

    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color col, float time)
        {
            color = col;
            this.time = time;
        }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time)
        {
            this.alpha = alpha;
            this.time = time;
        }
    }

    public enum GradientMode
    {
        Blend = 0,
        Fixed = 1
    }

    // Colour keys and alpha keys evaluated separately over time 0..1. The key arrays handed out are copies,
    // as in Unity: change them and assign them back.
    [Serializable]
    public class Gradient : IEquatable<Gradient>
    {
        private GradientColorKey[] _colorKeys;
        private GradientAlphaKey[] _alphaKeys;

        public Gradient()
        {
            _colorKeys = new[] { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
            _alphaKeys = new[] { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };
        }

        public GradientMode mode { get; set; } = GradientMode.Blend;

        public GradientColorKey[] colorKeys
        {
            get => (GradientColorKey[])_colorKeys.Clone();
            set => _colorKeys = SortColorKeys(value);
        }

        public GradientAlphaKey[] alphaKeys
        {
            get => (GradientAlphaKey[])_alphaKeys.Clone();
            set => _alphaKeys = SortAlphaKeys(value);
        }

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            _colorKeys = SortColorKeys(colorKeys);
            _alphaKeys = SortAlphaKeys(alphaKeys);
        }

        private static GradientColorKey[] SortColorKeys(GradientColorKey[] keys)
        {
            var copy = keys == null ? new GradientColorKey[0] : (GradientColorKey[])keys.Clone();
            Array.Sort(copy, (k1, k2) => k1.time.CompareTo(k2.time));
            return copy;
        }

        private static GradientAlphaKey[] SortAlphaKeys(GradientAlphaKey[] keys)
        {
            var copy = keys == null ? new GradientAlphaKey[0] : (GradientAlphaKey[])keys.Clone();
            Array.Sort(copy, (k1, k2) => k1.time.CompareTo(k2.time));
            return copy;
        }

        public Color Evaluate(float time)
        {
            Color rgb = EvaluateColor(time);
            rgb.a = EvaluateAlpha(time);
            return rgb;
        }

        private Color EvaluateColor(float time)
        {
            if (_colorKeys.Length == 0)
            {
                return Color.white;
            }
            if (time <= _colorKeys[0].time)
            {
                return _colorKeys[0].color;
            }
            for (int i = 1; i < _colorKeys.Length; i++)
            {
                GradientColorKey next = _colorKeys[i];
                if (time <= next.time)
                {
                    if (mode == GradientMode.Fixed)
                    {
                        return next.color;
                    }
                    GradientColorKey previous = _colorKeys[i - 1];
                    float span = next.time - previous.time;
                    float t = span > 0f ? (time - previous.time) / span : 1f;
                    return Color.LerpUnclamped(previous.color, next.color, t);
                }
            }
            return _colorKeys[_colorKeys.Length - 1].color;
        }

        private float EvaluateAlpha(float time)
        {
            if (_alphaKeys.Length == 0)
            {
                return 1f;
            }
            if (time <= _alphaKeys[0].time)
            {
                return _alphaKeys[0].alpha;
            }
            for (int i = 1; i < _alphaKeys.Length; i++)
            {
                GradientAlphaKey next = _alphaKeys[i];
                if (time <= next.time)
                {
                    if (mode == GradientMode.Fixed)
                    {
                        return next.alpha;
                    }
                    GradientAlphaKey previous = _alphaKeys[i - 1];
                    float span = next.time - previous.time;
                    float t = span > 0f ? (time - previous.time) / span : 1f;
                    return previous.alpha + (next.alpha - previous.alpha) * t;
                }
            }
            return _alphaKeys[_alphaKeys.Length - 1].alpha;
        }

        public bool Equals(Gradient other)
        {
            if (other is null)
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            if (mode != other.mode || _colorKeys.Length != other._colorKeys.Length || _alphaKeys.Length != other._alphaKeys.Length)
            {
                return false;
            }
            for (int i = 0; i < _colorKeys.Length; i++)
            {
                if (!_colorKeys[i].color.Equals(other._colorKeys[i].color) || _colorKeys[i].time != other._colorKeys[i].time)
                {
                    return false;
                }
            }
            for (int i = 0; i < _alphaKeys.Length; i++)
            {
                if (_alphaKeys[i].alpha != other._alphaKeys[i].alpha || _alphaKeys[i].time != other._alphaKeys[i].time)
                {
                    return false;
                }
            }
            return true;
        }

        public override bool Equals(object other) => other is Gradient g && Equals(g);

        public override int GetHashCode()
        {
            return HashCode.Combine(mode, _colorKeys.Length, _alphaKeys.Length);
        }
    }
}
