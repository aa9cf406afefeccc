// Stand-in for UnityEngine's rendering (Renderer, SpriteRenderer, Sprite, TextMesh, ParticleSystem, Texture2D, RenderTexture,
// Material, Shader, Graphics, Camera): plain, in-process; not Unity's code. Nothing is drawn: renderers, sprites and particles
// only keep their values so the game and tests can read them back. Textures are real pixel arrays and EncodeToPNG writes a real PNG.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum FilterMode
    {
        Point = 0,
        Bilinear = 1
    }

    public enum TextureFormat
    {
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5
    }

    // A texture: a width x height array of colours, row 0 at the bottom (as Unity's).
    public class Texture : Object
    {
        internal int _width;
        internal int _height;
        internal Color[] _pixels = new Color[0];
        internal TextureFormat _storage = TextureFormat.RGBA32;

        protected Texture()
        {
        }

        public virtual int width => _width;

        public virtual int height => _height;

        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;

        internal void Allocate(int w, int h, TextureFormat storage)
        {
            if (w <= 0 || h <= 0)
            {
                throw new ArgumentException($"Texture size must be positive (got {w}x{h}).");
            }
            _width = w;
            _height = h;
            _storage = storage;
            _pixels = new Color[w * h];
            Fill(new Color(0f, 0f, 0f, 0f));
        }

        internal void Fill(Color color)
        {
            Color stored = Store(color);
            for (int i = 0; i < _pixels.Length; i++)
            {
                _pixels[i] = stored;
            }
        }

        // The colour as the texture's format keeps it (8-bit channels rounded, no alpha for RGB24).
        internal Color Store(Color c) =>
            new Color(Quantize(c.r), Quantize(c.g), Quantize(c.b), _storage == TextureFormat.RGB24 ? 1f : Quantize(c.a));

        internal static byte ToByte(float v) => (byte)Math.Round(Math.Clamp(v, 0f, 1f) * 255f);

        private static float Quantize(float v) => ToByte(v) / 255f;

        internal Color Texel(int x, int y) => _pixels[Math.Clamp(y, 0, _height - 1) * _width + Math.Clamp(x, 0, _width - 1)];

        internal void SetTexel(int x, int y, Color c)
        {
            if (x >= 0 && y >= 0 && x < _width && y < _height)
            {
                _pixels[y * _width + x] = Store(c);
            }
        }
    }

    public class Texture2D : Texture
    {
        private TextureFormat _format;

        private Texture2D()
        {
        }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true, false)
        {
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height, textureFormat, mipChain, false)
        {
        }

        /// <summary>
        /// mipChain and linear are ignored in this stub, which keeps a single level of pixels;
        /// Unity allocates a mip chain when mipChain is true and treats the data as linear rather
        /// than sRGB when linear is true.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
        {
            _format = textureFormat;
            Allocate(width, height, textureFormat);
            if (textureFormat == TextureFormat.RGB24)
            {
                Fill(Color.black);
            }
        }

        public TextureFormat format => _format;

        // The texture repeats (Unity's default wrap mode).
        public Color GetPixel(int x, int y) => Texel((x % _width + _width) % _width, (y % _height + _height) % _height);

        public void SetPixel(int x, int y, Color color) => SetTexel(x, y, color);

        public void SetPixels(Color[] colors) => SetPixels(0, 0, _width, _height, colors);

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            CheckBlock(x, y, blockWidth, blockHeight);
            if (colors == null || colors.Length < blockWidth * blockHeight)
            {
                throw new ArgumentException("Array size must be at least width*height.");
            }
            for (int j = 0; j < blockHeight; j++)
            {
                for (int i = 0; i < blockWidth; i++)
                {
                    _pixels[(y + j) * _width + x + i] = Store(colors[j * blockWidth + i]);
                }
            }
        }

        // Copies the rectangle source of RenderTexture.active (the screen: never drawn, black) to (destX, destY).
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
        {
            RenderTexture from = RenderTexture.active;
            int sx = (int)source.x;
            int sy = (int)source.y;
            for (int j = 0; j < (int)source.height; j++)
            {
                for (int i = 0; i < (int)source.width; i++)
                {
                    int x = sx + i, y = sy + j;
                    if (from == null)
                    {
                        if (x >= 0 && y >= 0 && x < Screen.width && y < Screen.height)
                        {
                            SetTexel(destX + i, destY + j, Color.black);
                        }
                    }
                    else if (x >= 0 && y >= 0 && x < from.width && y < from.height)
                    {
                        SetTexel(destX + i, destY + j, from.Texel(x, y));
                    }
                }
            }
        }

        // Uploads to the GPU in Unity; the pixels here are already the texture's.
        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false)
        {
        }

        private void CheckBlock(int x, int y, int w, int h)
        {
            if (x < 0 || y < 0 || w < 0 || h < 0 || x + w > _width || y + h > _height)
            {
                throw new ArgumentException($"Block ({x},{y},{w},{h}) is outside the {_width}x{_height} texture.");
            }
        }
    }

    public class RenderTexture : Texture
    {
        private RenderTexture()
        {
        }

        /// <summary>
        /// The depth argument is ignored in this stub, which keeps colour pixels only; in Unity it
        /// gives the bit count of the texture's depth buffer, with 0 meaning none.
        /// </summary>
        public RenderTexture(int width, int height, int depth)
        {
            Allocate(width, height, TextureFormat.ARGB32);
        }

        // The render target ReadPixels reads from; null = the screen.
        public static RenderTexture active { get; set; }

        /// <summary>
        /// Always true and does nothing in this stub, because the pixel array already exists from
        /// the constructor; Unity's Create makes the GPU resource behind the texture.
        /// </summary>
        public bool Create() => true;
    }

    public static class ImageConversion
    {
        private static readonly uint[] s_crcTable = MakeCrcTable();

        // A real PNG: 8-bit RGB for RGB24 textures, 8-bit RGBA otherwise, top row first.
        public static byte[] EncodeToPNG(this Texture2D tex)
        {
            if (tex == null)
            {
                throw new ArgumentNullException(nameof(tex));
            }
            bool alpha = tex.format != TextureFormat.RGB24;
            int channels = alpha ? 4 : 3;
            int w = tex.width, h = tex.height;
            var raw = new byte[h * (1 + w * channels)];
            int o = 0;
            for (int y = h - 1; y >= 0; y--)
            {
                raw[o++] = 0;
                for (int x = 0; x < w; x++)
                {
                    Color c = tex.Texel(x, y);
                    raw[o++] = Texture.ToByte(c.r);
                    raw[o++] = Texture.ToByte(c.g);
                    raw[o++] = Texture.ToByte(c.b);
                    if (alpha)
                    {
                        raw[o++] = Texture.ToByte(c.a);
                    }
                }
            }
            var buffer = new MemoryStream();
            using (var zlib = new ZLibStream(buffer, CompressionLevel.Optimal, true))
            {
                zlib.Write(raw, 0, raw.Length);
            }
            var png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
            var header = new byte[13];
            WriteBigEndian(header, 0, (uint)w);
            WriteBigEndian(header, 4, (uint)h);
            header[8] = 8;
            header[9] = (byte)(alpha ? 6 : 2);
            WriteChunk(png, "IHDR", header);
            WriteChunk(png, "IDAT", buffer.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static void WriteChunk(Stream stream, string type, byte[] data)
        {
            var head = new byte[8];
            WriteBigEndian(head, 0, (uint)data.Length);
            for (int i = 0; i < 4; i++)
            {
                head[4 + i] = (byte)type[i];
            }
            stream.Write(head, 0, 8);
            stream.Write(data, 0, data.Length);
            uint crc = Crc32(Crc32(0xFFFFFFFFu, head, 4, 4), data, 0, data.Length) ^ 0xFFFFFFFFu;
            var tail = new byte[4];
            WriteBigEndian(tail, 0, crc);
            stream.Write(tail, 0, 4);
        }

        private static uint[] MakeCrcTable()
        {
            var table = new uint[256];
            for (uint n = 0; n < 256; n++)
            {
                uint c = n;
                for (int k = 0; k < 8; k++)
                {
                    c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                }
                table[n] = c;
            }
            return table;
        }

        // Also Animator.StringToHash's hash.
        internal static uint Crc32(uint crc, byte[] data, int offset, int count)
        {
            for (int i = offset; i < offset + count; i++)
            {
                crc = s_crcTable[(crc ^ data[i]) & 0xFF] ^ (crc >> 8);
            }
            return crc;
        }

        private static void WriteBigEndian(byte[] buffer, int offset, uint value) => BinaryPrimitives.WriteUInt32BigEndian(buffer.AsSpan(offset), value);
    }

    public static class Graphics
    {
        // Copies source into dest (nearest pixel when sizes differ); dest becomes RenderTexture.active.
        // A null dest is the screen, which shows nothing here.
        public static void Blit(Texture source, RenderTexture dest)
        {
            RenderTexture.active = dest;
            if (source == null || dest == null)
            {
                return;
            }
            dest.Create();
            int sw = source.width, sh = source.height, dw = dest.width, dh = dest.height;
            for (int y = 0; y < dh; y++)
            {
                // Nearest-pixel sampling, whatever source.filterMode is set to; in Unity the blit
                // samples through the texture's filter mode, so a Bilinear source is blended when
                // the sizes differ.
                int sy = (int)((y + 0.5f) * sh / dh);
                for (int x = 0; x < dw; x++)
                {
                    dest.SetTexel(x, y, source.Texel((int)((x + 0.5f) * sw / dw), sy));
                }
            }
        }
    }

    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, int> s_ids = new Dictionary<string, int>();
        private static readonly Dictionary<string, Shader> s_shaders = new Dictionary<string, Shader>();

        private Shader()
        {
        }

        // A stable id per property name (the same name always gives the same id).
        public static int PropertyToID(string name)
        {
            if (name == null)
            {
                throw new ArgumentNullException(nameof(name));
            }
            lock (s_ids)
            {
                if (!s_ids.TryGetValue(name, out int id))
                {
                    id = s_ids.Count + 1;
                    s_ids[name] = id;
                }
                return id;
            }
        }

        // The placeholder shader of that name (shaders have no code here).
        public static Shader Find(string name)
        {
            // Any name gives a shader in this stub, so the result is never null; Unity's
            // Shader.Find returns null when no shader of that name exists.
            lock (s_shaders)
            {
                if (!s_shaders.TryGetValue(name, out Shader shader))
                {
                    shader = new Shader { name = name };
                    s_shaders[name] = shader;
                }
                return shader;
            }
        }
    }

    public class Material : Object
    {
        private Dictionary<int, Texture> _textures = new Dictionary<int, Texture>();

        private Material()
        {
        }

        public Material(Shader shader)
        {
            // The shader argument is dropped in this stub, where the material keeps only textures,
            // unlike Unity, whose material keeps it as its shader.
            name = "";
        }

        public Texture GetTexture(int nameID) => _textures.TryGetValue(nameID, out Texture t) ? t : null;

        public Texture GetTexture(string name) => GetTexture(Shader.PropertyToID(name));

        public void SetTexture(int nameID, Texture value) => _textures[nameID] = value;

        public void SetTexture(string name, Texture value) => SetTexture(Shader.PropertyToID(name), value);
    }

    public sealed class Sprite : Object
    {
        private Sprite()
        {
        }

        /// <summary>
        /// The texture, rect, pivot and pixelsPerUnit are ignored in this stub, so the sprite holds
        /// none of them; Unity's sprite keeps its texture, rect and pivot.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) => new Sprite { name = "" };
    }

    // Renderers draw nothing; they keep their values.
    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;

        public int sortingOrder { get; set; }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }

        public Color color { get; set; } = Color.white;

        public bool flipX { get; set; }
    }

    public class SpriteMask : Renderer
    {
        public Sprite sprite { get; set; }
    }

    public class TextMesh : Component
    {
        public string text { get; set; } = "";

        public Color color { get; set; } = Color.white;
    }

    public class Camera : Behaviour
    {
        public bool orthographic { get; set; }

        public float orthographicSize { get; set; } = 5f;

        public int cullingMask { get; set; } = -1;

        public RenderTexture targetTexture { get; set; }

        public Color backgroundColor { get; set; } = new Color(49f / 255f, 77f / 255f, 121f / 255f, 5f / 255f);

        public int pixelWidth => targetTexture != null ? targetTexture.width : Screen.width;

        public int pixelHeight => targetTexture != null ? targetTexture.height : Screen.height;

        // Width / height of the target (texture or screen).
        public float aspect => pixelHeight == 0 ? 1f : pixelWidth / (float)pixelHeight;

        // Renders one frame: nothing is drawn, so the image is the background colour; then the OnRenderImage(source, destination)
        // methods of the enabled scripts on this camera run in order, the last one writing to targetTexture (null = the screen).
        public void Render()
        {
            var image = new RenderTexture(Math.Max(1, pixelWidth), Math.Max(1, pixelHeight), 24);
            image.Fill(backgroundColor);
            var effects = new List<(MonoBehaviour, MethodInfo)>();
            foreach (MonoBehaviour script in GetComponents<MonoBehaviour>().Where(s => s.enabled))
            {
                for (Type t = script.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    MethodInfo method = t.GetMethod("OnRenderImage", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                        null, new[] { typeof(RenderTexture), typeof(RenderTexture) }, null);
                    if (method != null)
                    {
                        effects.Add((script, method));
                        break;
                    }
                }
            }
            if (effects.Count == 0)
            {
                Graphics.Blit(image, targetTexture);
                return;
            }
            for (int i = 0; i < effects.Count; i++)
            {
                RenderTexture destination = i == effects.Count - 1 ? targetTexture : new RenderTexture(image.width, image.height, 0);
                try
                {
                    effects[i].Item2.Invoke(effects[i].Item1, new object[] { image, destination });
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException ?? e);
                }
                image = destination;
            }
        }
    }

    // Simulates no particles: playing, stopping and clearing change nothing that can be read back. The modules keep
    // their values in the system, as Unity's do.
    public class ParticleSystem : Component
    {
        private float _duration = 5f;
        private bool _loop = true;
        private bool _playOnAwake = true;
        private MinMaxCurve _startLifetime = 5f;
        private MinMaxCurve _startSpeed = 5f;
        private MinMaxCurve _startSize = 1f;
        private MinMaxCurve _rateOverTime = 10f;
        private List<Burst> _bursts = new List<Burst>();
        private Vector3 _shapeScale = new Vector3(1f, 1f, 1f);
        private bool _colorOverLifetimeEnabled;
        private MinMaxGradient _colorOverLifetime = new Gradient();

        public MainModule main => new MainModule(this);

        public EmissionModule emission => new EmissionModule(this);

        public ShapeModule shape => new ShapeModule(this);

        public ColorOverLifetimeModule colorOverLifetime => new ColorOverLifetimeModule(this);

        public void Play(bool withChildren = true)
        {
        }

        public void Stop(bool withChildren = true)
        {
        }

        public void Clear(bool withChildren = true)
        {
        }

        // Bursts and gradients are values in Unity: a copy keeps its own.
        internal override void OnCloned(Component source)
        {
            base.OnCloned(source);
            _bursts = new List<Burst>(_bursts);
            _colorOverLifetime = CopyGradient(_colorOverLifetime);
        }

        private static MinMaxGradient CopyGradient(MinMaxGradient g)
        {
            if (g.gradient == null)
            {
                return g;
            }
            var copy = new Gradient { mode = g.gradient.mode };
            copy.SetKeys(g.gradient.colorKeys, g.gradient.alphaKeys);
            return copy;
        }

        public struct MinMaxCurve
        {
            public MinMaxCurve(float constant)
            {
                this.constant = constant;
            }

            public float constant { get; set; }

            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        public struct MinMaxGradient
        {
            public MinMaxGradient(Gradient gradient)
            {
                this.gradient = gradient;
            }

            public Gradient gradient { get; }

            public static implicit operator MinMaxGradient(Gradient gradient) => new MinMaxGradient(gradient);
        }

        public struct Burst
        {
            public Burst(float time, short count)
            {
                this.time = time;
                this.count = count;
            }

            public float time { get; set; }

            public MinMaxCurve count { get; set; }
        }

        public struct MainModule
        {
            private readonly ParticleSystem _system;

            internal MainModule(ParticleSystem system) => _system = system;

            public float duration { get => _system._duration; set => _system._duration = value; }

            public bool loop { get => _system._loop; set => _system._loop = value; }

            public bool playOnAwake { get => _system._playOnAwake; set => _system._playOnAwake = value; }

            public MinMaxCurve startLifetime { get => _system._startLifetime; set => _system._startLifetime = value; }

            public MinMaxCurve startSpeed { get => _system._startSpeed; set => _system._startSpeed = value; }

            public MinMaxCurve startSize { get => _system._startSize; set => _system._startSize = value; }
        }

        public struct EmissionModule
        {
            private readonly ParticleSystem _system;

            internal EmissionModule(ParticleSystem system) => _system = system;

            public MinMaxCurve rateOverTime { get => _system._rateOverTime; set => _system._rateOverTime = value; }

            public Burst GetBurst(int index) => _system._bursts[index];

            public void SetBurst(int index, Burst burst) => _system._bursts[index] = burst;

            public void SetBursts(Burst[] bursts) => SetBursts(bursts, bursts.Length);

            public void SetBursts(Burst[] bursts, int size) => _system._bursts = bursts.Take(size).ToList();
        }

        public struct ShapeModule
        {
            private readonly ParticleSystem _system;

            internal ShapeModule(ParticleSystem system) => _system = system;

            public Vector3 scale { get => _system._shapeScale; set => _system._shapeScale = value; }
        }

        public struct ColorOverLifetimeModule
        {
            private readonly ParticleSystem _system;

            internal ColorOverLifetimeModule(ParticleSystem system) => _system = system;

            public bool enabled { get => _system._colorOverLifetimeEnabled; set => _system._colorOverLifetimeEnabled = value; }

            public MinMaxGradient color
            {
                get => CopyGradient(_system._colorOverLifetime);
                set => _system._colorOverLifetime = CopyGradient(value);
            }
        }
    }
}
