// Stand-in for UnityEngine's rendering (Renderer, SpriteRenderer, Sprite, TextMesh, ParticleSystem, Texture2D, RenderTexture,
// Material, Shader, Graphics, Camera): plain, in-process; not Unity's code. Nothing is drawn: renderers, sprites and particles
// only keep their values so the game and tests can read them back. Textures are real pixel arrays and EncodeToPNG writes a real PNG.
using System;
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
        Bilinear = 1,
        Trilinear = 2
    }

    public enum TextureWrapMode
    {
        Repeat = 0,
        Clamp = 1
    }

    public enum TextureFormat
    {
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5,
        BGRA32 = 14,
        RGBAHalf = 17,
        RGBAFloat = 20
    }

    /// <summary>A texture: a width x height array of colours, row 0 at the bottom (as Unity's).</summary>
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

        public TextureWrapMode wrapMode { get; set; } = TextureWrapMode.Repeat;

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

        /// <summary>The colour as the texture's format keeps it (8-bit channels rounded, no alpha for RGB24).</summary>
        internal Color Store(Color c)
        {
            switch (_storage)
            {
                case TextureFormat.RGBAFloat:
                    return c;
                case TextureFormat.RGBAHalf:
                    return new Color((float)(Half)c.r, (float)(Half)c.g, (float)(Half)c.b, (float)(Half)c.a);
                case TextureFormat.RGB24:
                    return new Color(Quantize(c.r), Quantize(c.g), Quantize(c.b), 1f);
                default:
                    return new Color(Quantize(c.r), Quantize(c.g), Quantize(c.b), Quantize(c.a));
            }
        }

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
        private bool _mipChain;

        private Texture2D()
        {
        }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true, false)
        {
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height, textureFormat, mipChain, false)
        {
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
        {
            _format = textureFormat;
            _mipChain = mipChain;
            Allocate(width, height, textureFormat);
            if (textureFormat == TextureFormat.RGB24)
            {
                Fill(Color.black);
            }
        }

        public TextureFormat format => _format;

        public int mipmapCount => _mipChain ? 1 + (int)Math.Floor(Math.Log2(Math.Max(_width, _height))) : 1;

        public bool isReadable => true;

        public Color GetPixel(int x, int y)
        {
            if (wrapMode == TextureWrapMode.Repeat)
            {
                x = ((x % _width) + _width) % _width;
                y = ((y % _height) + _height) % _height;
            }
            return Texel(x, y);
        }

        public void SetPixel(int x, int y, Color color) => SetTexel(x, y, color);

        public Color[] GetPixels() => (Color[])_pixels.Clone();

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            CheckBlock(x, y, blockWidth, blockHeight);
            var result = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
            {
                Array.Copy(_pixels, (y + j) * _width + x, result, j * blockWidth, blockWidth);
            }
            return result;
        }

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

        public Color32[] GetPixels32() => _pixels.Select(c => (Color32)c).ToArray();

        public void SetPixels32(Color32[] colors) => SetPixels(colors.Select(c => (Color)c).ToArray());

        /// <summary>Copies the rectangle <paramref name="source"/> of RenderTexture.active (the screen: never drawn, black) to (destX, destY).</summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
        {
            RenderTexture from = RenderTexture.active;
            int sx = (int)source.x;
            int sy = (int)source.y;
            for (int j = 0; j < (int)source.height; j++)
            {
                for (int i = 0; i < (int)source.width; i++)
                {
                    int x = sx + i;
                    int y = sy + j;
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

        /// <summary>Uploads to the GPU in Unity; the pixels here are already the texture's.</summary>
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
        private bool _created;

        private RenderTexture()
        {
        }

        public RenderTexture(int width, int height, int depth)
        {
            Allocate(width, height, TextureFormat.ARGB32);
            this.depth = depth;
        }

        public int depth { get; set; }

        /// <summary>The render target ReadPixels reads from; null = the screen.</summary>
        public static RenderTexture active { get; set; }

        public bool Create()
        {
            _created = true;
            return true;
        }

        public bool IsCreated() => _created;

        /// <summary>Frees the contents: they are blank again when the texture is next used.</summary>
        public void Release()
        {
            _created = false;
            Fill(new Color(0f, 0f, 0f, 0f));
        }
    }

    public static class ImageConversion
    {
        private static uint[] s_crcTable;

        /// <summary>A real PNG: 8-bit RGB for RGB24 textures, 8-bit RGBA otherwise, top row first.</summary>
        public static byte[] EncodeToPNG(this Texture2D tex)
        {
            if (tex == null)
            {
                throw new ArgumentNullException(nameof(tex));
            }
            bool alpha = tex.format != TextureFormat.RGB24;
            int channels = alpha ? 4 : 3;
            int w = tex.width;
            int h = tex.height;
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
            byte[] compressed;
            using (var buffer = new MemoryStream())
            {
                using (var zlib = new ZLibStream(buffer, CompressionLevel.Optimal, true))
                {
                    zlib.Write(raw, 0, raw.Length);
                }
                compressed = buffer.ToArray();
            }
            using (var png = new MemoryStream())
            {
                png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
                var header = new byte[13];
                WriteBigEndian(header, 0, (uint)w);
                WriteBigEndian(header, 4, (uint)h);
                header[8] = 8;
                header[9] = (byte)(alpha ? 6 : 2);
                WriteChunk(png, "IHDR", header);
                WriteChunk(png, "IDAT", compressed);
                WriteChunk(png, "IEND", new byte[0]);
                return png.ToArray();
            }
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

        private static uint Crc32(uint crc, byte[] data, int offset, int count)
        {
            if (s_crcTable == null)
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
                s_crcTable = table;
            }
            for (int i = offset; i < offset + count; i++)
            {
                crc = s_crcTable[(crc ^ data[i]) & 0xFF] ^ (crc >> 8);
            }
            return crc;
        }

        private static void WriteBigEndian(byte[] buffer, int offset, uint value)
        {
            buffer[offset] = (byte)(value >> 24);
            buffer[offset + 1] = (byte)(value >> 16);
            buffer[offset + 2] = (byte)(value >> 8);
            buffer[offset + 3] = (byte)value;
        }
    }

    public static class Graphics
    {
        /// <summary>Copies <paramref name="source"/> into <paramref name="dest"/> (nearest pixel when sizes differ); dest becomes RenderTexture.active.
        /// A null dest is the screen, which shows nothing here.</summary>
        public static void Blit(Texture source, RenderTexture dest)
        {
            RenderTexture.active = dest;
            if (source == null || dest == null)
            {
                return;
            }
            dest.Create();
            int sw = source.width;
            int sh = source.height;
            int dw = dest.width;
            int dh = dest.height;
            for (int y = 0; y < dh; y++)
            {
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

        /// <summary>A stable id per property name (the same name always gives the same id).</summary>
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

        /// <summary>The placeholder shader of that name (shaders have no code here).</summary>
        public static Shader Find(string name)
        {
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
        private static readonly int s_mainTex = Shader.PropertyToID("_MainTex");
        private static readonly int s_color = Shader.PropertyToID("_Color");
        private Dictionary<int, Texture> _textures = new Dictionary<int, Texture>();
        private Dictionary<int, Color> _colors = new Dictionary<int, Color>();

        private Material()
        {
        }

        public Material(Shader shader)
        {
            this.shader = shader;
            name = "";
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            _textures = new Dictionary<int, Texture>(source._textures);
            _colors = new Dictionary<int, Color>(source._colors);
        }

        public Shader shader { get; set; }

        public Texture mainTexture
        {
            get => GetTexture(s_mainTex);
            set => SetTexture(s_mainTex, value);
        }

        public Color color
        {
            get => GetColor(s_color);
            set => SetColor(s_color, value);
        }

        public Texture GetTexture(int nameID) => _textures.TryGetValue(nameID, out Texture t) ? t : null;

        public Texture GetTexture(string name) => GetTexture(Shader.PropertyToID(name));

        public void SetTexture(int nameID, Texture value) => _textures[nameID] = value;

        public void SetTexture(string name, Texture value) => SetTexture(Shader.PropertyToID(name), value);

        public Color GetColor(int nameID) => _colors.TryGetValue(nameID, out Color c) ? c : default;

        public Color GetColor(string name) => GetColor(Shader.PropertyToID(name));

        public void SetColor(int nameID, Color value) => _colors[nameID] = value;

        public void SetColor(string name, Color value) => SetColor(Shader.PropertyToID(name), value);
    }

    public sealed class Sprite : Object
    {
        private Sprite()
        {
        }

        public Texture2D texture { get; private set; }

        public Rect rect { get; private set; }

        /// <summary>In pixels from the rect's bottom-left corner (as Unity's).</summary>
        public Vector2 pivot { get; private set; }

        public float pixelsPerUnit { get; private set; }

        public Bounds bounds => new Bounds(
            new Vector3((rect.width * 0.5f - pivot.x) / pixelsPerUnit, (rect.height * 0.5f - pivot.y) / pixelsPerUnit, 0f),
            new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f));

        /// <summary>A sprite over <paramref name="rect"/> of the texture; <paramref name="pivot"/> is normalized (0..1) as in Unity.</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) =>
            new Sprite
            {
                texture = texture,
                rect = rect,
                pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height),
                pixelsPerUnit = pixelsPerUnit,
                name = ""
            };
    }

    /// <summary>Draws nothing; keeps its values.</summary>
    public class Renderer : Component
    {
        private Material _sharedMaterial;
        private bool _ownsMaterial;

        public bool enabled { get; set; } = true;

        public int sortingOrder { get; set; }

        public string sortingLayerName { get; set; } = "Default";

        public Material sharedMaterial
        {
            get => _sharedMaterial;
            set
            {
                _sharedMaterial = value;
                _ownsMaterial = false;
            }
        }

        /// <summary>As in Unity: the first read makes this renderer its own copy of the shared material.</summary>
        public Material material
        {
            get
            {
                if (!_ownsMaterial && _sharedMaterial != null)
                {
                    _sharedMaterial = new Material(_sharedMaterial) { name = _sharedMaterial.name + " (Instance)" };
                    _ownsMaterial = true;
                }
                return _sharedMaterial;
            }
            set => sharedMaterial = value;
        }

        internal override void OnCloned(Component source)
        {
            base.OnCloned(source);
            _ownsMaterial = false;
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }

        public Color color { get; set; } = Color.white;

        public bool flipX { get; set; }

        public bool flipY { get; set; }
    }

    public class SpriteMask : Renderer
    {
        public Sprite sprite { get; set; }

        public float alphaCutoff { get; set; } = 0.2f;
    }

    public class TextMesh : Component
    {
        public string text { get; set; } = "";

        public Color color { get; set; } = Color.white;

        public int fontSize { get; set; }

        public Font font { get; set; }
    }

    public class Camera : Behaviour
    {
        private float? _aspect;

        public bool orthographic { get; set; }

        public float orthographicSize { get; set; } = 5f;

        public float fieldOfView { get; set; } = 60f;

        public float nearClipPlane { get; set; } = 0.3f;

        public float farClipPlane { get; set; } = 1000f;

        public float depth { get; set; }

        public int cullingMask { get; set; } = -1;

        public RenderTexture targetTexture { get; set; }

        public Color backgroundColor { get; set; } = new Color(49f / 255f, 77f / 255f, 121f / 255f, 5f / 255f);

        public int pixelWidth => targetTexture != null ? targetTexture.width : Screen.width;

        public int pixelHeight => targetTexture != null ? targetTexture.height : Screen.height;

        /// <summary>Width / height of the target (texture or screen) unless set.</summary>
        public float aspect
        {
            get => _aspect ?? (pixelHeight == 0 ? 1f : pixelWidth / (float)pixelHeight);
            set => _aspect = value;
        }

        public void ResetAspect() => _aspect = null;

        /// <summary>The enabled camera tagged MainCamera, else the first enabled camera.</summary>
        public static Camera main
        {
            get
            {
                Camera[] cameras = EngineRuntime.AllLive<Camera>().Where(c => c.enabled).ToArray();
                return cameras.FirstOrDefault(c => c.CompareTag("MainCamera")) ?? cameras.FirstOrDefault();
            }
        }

        /// <summary>Renders one frame: nothing is drawn, so the image is the background colour; then the OnRenderImage(source, destination)
        /// methods of the enabled scripts on this camera run in order, the last one writing to targetTexture (null = the screen).</summary>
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

    public enum ParticleSystemCurveMode
    {
        Constant = 0,
        Curve = 1,
        TwoCurves = 2,
        TwoConstants = 3
    }

    public enum ParticleSystemGradientMode
    {
        Color = 0,
        Gradient = 1,
        TwoColors = 2,
        TwoGradients = 3,
        RandomColor = 4
    }

    public enum ParticleSystemStopBehavior
    {
        StopEmittingAndClear = 0,
        StopEmitting = 1
    }

    /// <summary>Simulates no particles: keeps its modules' values and its play state (a non-looping system stops playing after
    /// duration + the longest start lifetime, measured with Time.time).</summary>
    public class ParticleSystem : Component
    {
        private float _duration = 5f;
        private bool _loop = true;
        private bool _playOnAwake = true;
        private MinMaxCurve _startLifetime = 5f;
        private MinMaxCurve _startSpeed = 5f;
        private MinMaxCurve _startSize = 1f;
        private MinMaxGradient _startColor = Color.white;
        private MinMaxCurve _gravityModifier = 0f;
        private float _simulationSpeed = 1f;
        private int _maxParticles = 1000;
        private bool _emissionEnabled = true;
        private MinMaxCurve _rateOverTime = 10f;
        private List<Burst> _bursts = new List<Burst>();
        private bool _shapeEnabled = true;
        private Vector3 _shapeScale = new Vector3(1f, 1f, 1f);
        private Vector3 _shapePosition;
        private float _shapeRadius = 1f;
        private bool _colorOverLifetimeEnabled;
        private MinMaxGradient _colorOverLifetime = new Gradient();
        private bool _playing;
        private bool _paused;
        private float _playStart;
        private float _pausedAt;

        public MainModule main => new MainModule(this);

        public EmissionModule emission => new EmissionModule(this);

        public ShapeModule shape => new ShapeModule(this);

        public ColorOverLifetimeModule colorOverLifetime => new ColorOverLifetimeModule(this);

        public bool isPlaying => _playing && !_paused && !Finished;

        public bool isPaused => _paused;

        public bool isEmitting => isPlaying && _emissionEnabled;

        public bool isStopped => !isPlaying && !_paused;

        /// <summary>Seconds of playback (within the current loop for a looping system).</summary>
        public float time
        {
            get
            {
                if (!_playing && !_paused)
                {
                    return 0f;
                }
                float elapsed = (_paused ? _pausedAt : Time.time) - _playStart;
                return _loop ? (_duration > 0f ? elapsed % _duration : 0f) : Math.Min(elapsed, _duration);
            }
        }

        private bool Finished => !_loop && Time.time - _playStart >= _duration + MaxOf(_startLifetime);

        public void Play(bool withChildren = true) => ForEach(withChildren, p => p.PlaySelf());

        public void Stop(bool withChildren = true, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting) =>
            ForEach(withChildren, p =>
            {
                p._playing = false;
                p._paused = false;
            });

        public void Pause(bool withChildren = true) => ForEach(withChildren, p =>
        {
            if (p.isPlaying)
            {
                p._paused = true;
                p._pausedAt = Time.time;
            }
        });

        /// <summary>Removes all particles: there are none to see here, so the play state is unchanged.</summary>
        public void Clear(bool withChildren = true)
        {
        }

        public bool IsAlive(bool withChildren = true) =>
            withChildren ? GetComponentsInChildren<ParticleSystem>().Any(p => p.isPlaying) : isPlaying;

        private void PlaySelf()
        {
            if (_paused)
            {
                _playStart += Time.time - _pausedAt;
                _paused = false;
                return;
            }
            if (!isPlaying)
            {
                _playing = true;
                _playStart = Time.time;
            }
        }

        private void ForEach(bool withChildren, Action<ParticleSystem> action)
        {
            if (!withChildren)
            {
                action(this);
                return;
            }
            foreach (ParticleSystem system in GetComponentsInChildren<ParticleSystem>(true))
            {
                action(system);
            }
        }

        private static float MaxOf(MinMaxCurve curve)
        {
            switch (curve.mode)
            {
                case ParticleSystemCurveMode.TwoConstants:
                    return Math.Max(curve.constantMin, curve.constantMax);
                case ParticleSystemCurveMode.Curve:
                case ParticleSystemCurveMode.TwoCurves:
                    return curve.curveMultiplier * Math.Max(MaxKey(curve.curveMin), MaxKey(curve.curveMax));
                default:
                    return curve.constant;
            }
        }

        private static float MaxKey(AnimationCurve curve) => curve == null || curve.keys.Length == 0 ? 0f : curve.keys.Max(k => k.value);

        internal override void OnCloned(Component source)
        {
            base.OnCloned(source);
            _bursts = _bursts.Select(b => new Burst(b.time, CopyCurve(b.count)) { cycleCount = b.cycleCount, repeatInterval = b.repeatInterval, probability = b.probability }).ToList();
            _startLifetime = CopyCurve(_startLifetime);
            _startSpeed = CopyCurve(_startSpeed);
            _startSize = CopyCurve(_startSize);
            _gravityModifier = CopyCurve(_gravityModifier);
            _rateOverTime = CopyCurve(_rateOverTime);
            _startColor = CopyGradient(_startColor);
            _colorOverLifetime = CopyGradient(_colorOverLifetime);
        }

        private static AnimationCurve CopyCurve(AnimationCurve curve) => curve == null ? null : new AnimationCurve(curve.keys);

        private static Gradient CopyGradient(Gradient gradient)
        {
            if (gradient == null)
            {
                return null;
            }
            var copy = new Gradient { mode = gradient.mode };
            copy.SetKeys(gradient.colorKeys, gradient.alphaKeys);
            return copy;
        }

        private static MinMaxCurve CopyCurve(MinMaxCurve c)
        {
            c.curveMin = CopyCurve(c.curveMin);
            c.curveMax = CopyCurve(c.curveMax);
            return c;
        }

        /// <summary>Gradients are values in Unity: a module keeps its own copy.</summary>
        private static MinMaxGradient CopyGradient(MinMaxGradient g)
        {
            g.gradientMin = CopyGradient(g.gradientMin);
            g.gradientMax = CopyGradient(g.gradientMax);
            return g;
        }

        public struct MinMaxCurve
        {
            private float _constantMin;
            private float _constantMax;
            private AnimationCurve _curveMin;
            private AnimationCurve _curveMax;

            public MinMaxCurve(float constant)
            {
                mode = ParticleSystemCurveMode.Constant;
                curveMultiplier = 0f;
                _constantMin = 0f;
                _constantMax = constant;
                _curveMin = null;
                _curveMax = null;
            }

            public MinMaxCurve(float min, float max) : this(max)
            {
                mode = ParticleSystemCurveMode.TwoConstants;
                _constantMin = min;
            }

            public MinMaxCurve(float multiplier, AnimationCurve curve) : this(0f)
            {
                mode = ParticleSystemCurveMode.Curve;
                curveMultiplier = multiplier;
                _curveMax = curve;
            }

            public MinMaxCurve(float multiplier, AnimationCurve min, AnimationCurve max) : this(multiplier, max)
            {
                mode = ParticleSystemCurveMode.TwoCurves;
                _curveMin = min;
            }

            public ParticleSystemCurveMode mode { get; set; }

            public float curveMultiplier { get; set; }

            public float constant
            {
                get => _constantMax;
                set => _constantMax = value;
            }

            public float constantMin
            {
                get => _constantMin;
                set => _constantMin = value;
            }

            public float constantMax
            {
                get => _constantMax;
                set => _constantMax = value;
            }

            public AnimationCurve curve
            {
                get => _curveMax;
                set => _curveMax = value;
            }

            public AnimationCurve curveMin
            {
                get => _curveMin;
                set => _curveMin = value;
            }

            public AnimationCurve curveMax
            {
                get => _curveMax;
                set => _curveMax = value;
            }

            public float Evaluate(float time, float lerpFactor = 1f)
            {
                switch (mode)
                {
                    case ParticleSystemCurveMode.TwoConstants:
                        return _constantMin + (_constantMax - _constantMin) * lerpFactor;
                    case ParticleSystemCurveMode.Curve:
                        return curveMultiplier * (_curveMax?.Evaluate(time) ?? 0f);
                    case ParticleSystemCurveMode.TwoCurves:
                        float min = _curveMin?.Evaluate(time) ?? 0f;
                        float max = _curveMax?.Evaluate(time) ?? 0f;
                        return curveMultiplier * (min + (max - min) * lerpFactor);
                    default:
                        return _constantMax;
                }
            }

            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        public struct MinMaxGradient
        {
            private Color _colorMin;
            private Color _colorMax;
            private Gradient _gradientMin;
            private Gradient _gradientMax;

            public MinMaxGradient(Color color) : this()
            {
                mode = ParticleSystemGradientMode.Color;
                _colorMax = color;
            }

            public MinMaxGradient(Gradient gradient) : this()
            {
                mode = ParticleSystemGradientMode.Gradient;
                _gradientMax = gradient;
            }

            public MinMaxGradient(Color min, Color max) : this()
            {
                mode = ParticleSystemGradientMode.TwoColors;
                _colorMin = min;
                _colorMax = max;
            }

            public MinMaxGradient(Gradient min, Gradient max) : this()
            {
                mode = ParticleSystemGradientMode.TwoGradients;
                _gradientMin = min;
                _gradientMax = max;
            }

            public ParticleSystemGradientMode mode { get; set; }

            public Color color
            {
                get => _colorMax;
                set => _colorMax = value;
            }

            public Color colorMin
            {
                get => _colorMin;
                set => _colorMin = value;
            }

            public Color colorMax
            {
                get => _colorMax;
                set => _colorMax = value;
            }

            public Gradient gradient
            {
                get => _gradientMax;
                set => _gradientMax = value;
            }

            public Gradient gradientMin
            {
                get => _gradientMin;
                set => _gradientMin = value;
            }

            public Gradient gradientMax
            {
                get => _gradientMax;
                set => _gradientMax = value;
            }

            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);

            public static implicit operator MinMaxGradient(Gradient gradient) => new MinMaxGradient(gradient);
        }

        public struct Burst
        {
            public Burst(float time, short count) : this(time, new MinMaxCurve(count))
            {
            }

            public Burst(float time, short minCount, short maxCount) : this(time, new MinMaxCurve(minCount, maxCount))
            {
            }

            public Burst(float time, MinMaxCurve count)
            {
                this.time = time;
                this.count = count;
                cycleCount = 1;
                repeatInterval = 0.01f;
                probability = 1f;
            }

            public float time { get; set; }

            public MinMaxCurve count { get; set; }

            public int cycleCount { get; set; }

            public float repeatInterval { get; set; }

            public float probability { get; set; }
        }

        /// <summary>Module structs read and write the owning system, as Unity's do.</summary>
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

            public MinMaxGradient startColor { get => CopyGradient(_system._startColor); set => _system._startColor = CopyGradient(value); }

            public MinMaxCurve gravityModifier { get => _system._gravityModifier; set => _system._gravityModifier = value; }

            public float simulationSpeed { get => _system._simulationSpeed; set => _system._simulationSpeed = value; }

            public int maxParticles { get => _system._maxParticles; set => _system._maxParticles = value; }
        }

        public struct EmissionModule
        {
            private readonly ParticleSystem _system;

            internal EmissionModule(ParticleSystem system) => _system = system;

            public bool enabled { get => _system._emissionEnabled; set => _system._emissionEnabled = value; }

            public MinMaxCurve rateOverTime { get => _system._rateOverTime; set => _system._rateOverTime = value; }

            public int burstCount
            {
                get => _system._bursts.Count;
                set
                {
                    List<Burst> bursts = _system._bursts;
                    if (value < bursts.Count)
                    {
                        bursts.RemoveRange(value, bursts.Count - value);
                    }
                    while (bursts.Count < value)
                    {
                        bursts.Add(new Burst(0f, 30));
                    }
                }
            }

            public Burst GetBurst(int index) => _system._bursts[index];

            public void SetBurst(int index, Burst burst) => _system._bursts[index] = burst;

            public int GetBursts(Burst[] bursts)
            {
                int n = Math.Min(bursts.Length, _system._bursts.Count);
                _system._bursts.CopyTo(0, bursts, 0, n);
                return n;
            }

            public void SetBursts(Burst[] bursts) => SetBursts(bursts, bursts.Length);

            public void SetBursts(Burst[] bursts, int size) => _system._bursts = bursts.Take(size).ToList();
        }

        public struct ShapeModule
        {
            private readonly ParticleSystem _system;

            internal ShapeModule(ParticleSystem system) => _system = system;

            public bool enabled { get => _system._shapeEnabled; set => _system._shapeEnabled = value; }

            public Vector3 scale { get => _system._shapeScale; set => _system._shapeScale = value; }

            public Vector3 position { get => _system._shapePosition; set => _system._shapePosition = value; }

            public float radius { get => _system._shapeRadius; set => _system._shapeRadius = value; }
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
