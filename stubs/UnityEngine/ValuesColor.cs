// Stand-in for UnityEngine's colour value types (Color, Gradient and its keys):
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

        /// <summary>
        /// Unity's Color also offers other named colours, such as red, blue and yellow; this stub
        /// has only these four.
        /// </summary>
        public static Color green => new Color(0f, 1f, 0f, 1f);
        public static Color white => new Color(1f, 1f, 1f, 1f);
        public static Color black => new Color(0f, 0f, 0f, 1f);
        public static Color cyan => new Color(0f, 1f, 1f, 1f);
        public static Color operator *(Color a, Color b) => new Color(a.r * b.r, a.g * b.g, a.b * b.b, a.a * b.a);

        // Unity compares colours approximately (as 4D vectors: difference shorter than 1e-5).
        public static bool operator ==(Color lhs, Color rhs)
        {
            float dr = lhs.r - rhs.r, dg = lhs.g - rhs.g, db = lhs.b - rhs.b, da = lhs.a - rhs.a;
            return dr * dr + dg * dg + db * db + da * da < 1E-05f * 1E-05f;
        }

        public static bool operator !=(Color lhs, Color rhs) => !(lhs == rhs);

        public bool Equals(Color other) => r.Equals(other.r) && g.Equals(other.g) && b.Equals(other.b) && a.Equals(other.a);
        public override bool Equals(object other) => other is Color c && Equals(c);
        public override int GetHashCode() => HashCode.Combine(r, g, b, a);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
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
        /// <summary>
        /// Unity's GradientMode also has Fixed; this stub has only Blend, so mode can take no other
        /// named value.
        /// </summary>
        Blend = 0
    }

    // Colour keys and alpha keys, each sorted by time. The key arrays handed out are copies, as in Unity: change them
    // and assign them back.
    [Serializable]
    public class Gradient : IEquatable<Gradient>
    {
        /// <summary>
        /// Unity's Gradient also has Evaluate, which gives the colour at a time; this stub has no
        /// Evaluate and only stores, sorts and compares keys.
        /// </summary>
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
            set => _colorKeys = Sorted(value, k => k.time);
        }

        public GradientAlphaKey[] alphaKeys
        {
            get => (GradientAlphaKey[])_alphaKeys.Clone();
            set => _alphaKeys = Sorted(value, k => k.time);
        }

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            _colorKeys = Sorted(colorKeys, k => k.time);
            _alphaKeys = Sorted(alphaKeys, k => k.time);
        }

        private static T[] Sorted<T>(T[] keys, Func<T, float> time)
        {
            var copy = keys == null ? new T[0] : (T[])keys.Clone();
            Array.Sort(copy, (k1, k2) => time(k1).CompareTo(time(k2)));
            return copy;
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

        public override int GetHashCode() => HashCode.Combine(mode, _colorKeys.Length, _alphaKeys.Length);
    }
}
