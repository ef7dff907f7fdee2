// Stand-in for Unity's rendering types: Camera (screen and world points are the same), Renderer, SpriteRenderer, Sprite, Texture2D (PNG and JPEG read, PNG write), Material, Shader, TextMesh, ParticleSystem; they hold values, nothing is drawn.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
        public bool orthographic = true;
        public DepthTextureMode depthTextureMode;

        static Camera cachedMain;
        static int cachedFrame = -1;

        // An active camera tagged MainCamera, else the first active camera.
        public static Camera main
        {
            get
            {
                if (cachedFrame == Time.frameCount && cachedMain != null && cachedMain.isActiveAndEnabled) return cachedMain;
                Camera[] all = allCameras;
                cachedMain = all.FirstOrDefault(c => c.gameObject.CompareTag("MainCamera")) ?? all.FirstOrDefault();
                cachedFrame = Time.frameCount;
                return cachedMain;
            }
        }
        public static Camera[] allCameras { get { return FindObjectsOfType<Camera>().Where(c => c.isActiveAndEnabled).ToArray(); } }

        public Vector3 ScreenToWorldPoint(Vector3 position) { return position; }
        public Vector3 WorldToViewportPoint(Vector3 position) { return ScreenToViewportPoint(position); }
        public Vector3 ScreenToViewportPoint(Vector3 position) { return new Vector3(position.x / Screen.width, position.y / Screen.height, position.z); }
    }

    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material m_Material;
        [SerializeField] int m_SortingLayerID;
        [SerializeField] int m_SortingOrder;
        Material instance;
        int ownerId;
        protected Renderer() { ownerId = GetInstanceID(); }

        // A copy made by Instantiate shares the original's material as its shared one and makes its own instance when asked.
        void Own() { if (ownerId != GetInstanceID()) { ownerId = GetInstanceID(); instance = null; } }

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public bool isVisible { get { return m_Enabled && gameObject != null && gameObject.activeInHierarchy; } }
        protected virtual Material DefaultMaterial { get { return null; } }
        public Material sharedMaterial { get { return m_Material != null ? m_Material : DefaultMaterial; } set { Own(); m_Material = value; instance = null; } }
        public Material material
        {
            get
            {
                Own();
                if (instance == null)
                {
                    Material source = sharedMaterial;
                    instance = source != null ? new Material(source) : new Material((Shader)null);
                    instance.name = (source != null ? source.name : "Default-Material") + " (Instance)";
                    m_Material = instance;
                }
                return instance;
            }
            set { Own(); m_Material = value; instance = value; }
        }
        public Material[] sharedMaterials { get { Material m = sharedMaterial; return m == null ? new Material[0] : new[] { m }; } }
        public Material[] materials { get { return new[] { material }; } }
        public int sortingLayerID { get { return m_SortingLayerID; } set { m_SortingLayerID = value; } }
        public string sortingLayerName { get { return SortingLayer.IDToName(m_SortingLayerID); } set { m_SortingLayerID = SortingLayer.NameToID(value ?? "Default"); } }
        public int sortingOrder { get { return m_SortingOrder; } set { m_SortingOrder = value; } }
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    public sealed class SpriteRenderer : Renderer
    {
        static Material s_Default;
        [SerializeField] Sprite m_Sprite;
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] bool m_FlipX, m_FlipY;
        SpriteRenderer() { }

        protected override Material DefaultMaterial { get { return s_Default ?? (s_Default = new Material((Shader)null) { name = "Sprites-Default" }); } }
        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public Color color { get { return m_Color; } set { m_Color = value; } }
        public bool flipX { get { return m_FlipX; } set { m_FlipX = value; } }
        public bool flipY { get { return m_FlipY; } set { m_FlipY = value; } }

        // The sprite's bounds (flipped as drawn) carried through the transform into world space.
        public override Bounds bounds
        {
            get
            {
                if (m_Sprite == null) return new Bounds(transform.position, Vector3.zero);
                Bounds b = m_Sprite.bounds;
                Vector3 min = b.min, max = b.max;
                if (m_FlipX) { float t = -min.x; min.x = -max.x; max.x = t; }
                if (m_FlipY) { float t = -min.y; min.y = -max.y; max.y = t; }
                var result = new Bounds(transform.TransformPoint(min), Vector3.zero);
                result.Encapsulate(transform.TransformPoint(new Vector3(max.x, min.y, 0)));
                result.Encapsulate(transform.TransformPoint(new Vector3(min.x, max.y, 0)));
                result.Encapsulate(transform.TransformPoint(max));
                return result;
            }
        }
    }

    public sealed class Sprite : Object
    {
        Texture2D m_Texture;
        Rect m_Rect = new Rect(0, 0, 100, 100);
        Vector2 m_Pivot = new Vector2(50, 50);
        float m_PixelsPerUnit = 100f;
        Sprite() { }

        // pivot is given relative to the rect (0..1), as in Unity; Sprite.pivot reads back in pixels.
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            return new Sprite
            {
                m_Texture = texture,
                m_Rect = rect,
                m_Pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height),
                m_PixelsPerUnit = pixelsPerUnit <= 0 ? 100f : pixelsPerUnit,
                name = texture != null ? texture.name : ""
            };
        }

        public Texture2D texture
        {
            get
            {
                if (m_Texture == null) { m_Texture = new Texture2D(Mathf.Max(1, (int)m_Rect.width), Mathf.Max(1, (int)m_Rect.height)); m_Texture.name = name; }
                return m_Texture;
            }
        }
        public Rect rect { get { return m_Rect; } }
        public Rect textureRect { get { return m_Rect; } }
        public Vector2 pivot { get { return m_Pivot; } }
        public float pixelsPerUnit { get { return m_PixelsPerUnit; } }
        public Bounds bounds
        {
            get
            {
                Vector2 size = m_Rect.size / m_PixelsPerUnit;
                Vector2 center = (m_Rect.size * 0.5f - m_Pivot) / m_PixelsPerUnit;
                return new Bounds(new Vector3(center.x, center.y, 0), new Vector3(size.x, size.y, 0.2f));
            }
        }
    }

    public class Texture : Object
    {
        protected int m_Width = 100, m_Height = 100;
        public TextureWrapMode wrapMode = TextureWrapMode.Repeat;
        public int anisoLevel = 1;
        public virtual int width { get { return m_Width; } set { m_Width = value; } }
        public virtual int height { get { return m_Height; } set { m_Height = value; } }
    }

    public sealed class Texture2D : Texture
    {
        Color32[] pixels;
        public TextureFormat format { get; private set; }
        public int mipmapCount { get; private set; }

        Texture2D() : this(100, 100) { }
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            m_Width = Math.Max(1, width); m_Height = Math.Max(1, height);
            format = textureFormat; mipmapCount = mipChain ? 2 : 1;
        }

        Color32[] Pixels { get { if (pixels == null || pixels.Length != m_Width * m_Height) pixels = new Color32[m_Width * m_Height]; return pixels; } }

        int Wrap(int v, int size)
        {
            if (wrapMode == TextureWrapMode.Clamp) return Math.Min(Math.Max(v, 0), size - 1);
            v %= size; return v < 0 ? v + size : v;
        }

        // (0,0) is the bottom-left pixel, as in Unity.
        public Color GetPixel(int x, int y) { return Pixels[Wrap(y, m_Height) * m_Width + Wrap(x, m_Width)]; }
        public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < m_Width && y < m_Height) Pixels[y * m_Width + x] = color; }
        public void Apply() { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable = false) { }

        // There is no screen to read: the area is filled with the main camera's background colour.
        public void ReadPixels(Rect source, int destX, int destY)
        {
            Camera cam = Camera.main;
            Color32 c = cam != null ? (Color32)cam.backgroundColor : new Color32(0, 0, 0, 255);
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++) SetPixel(destX + x, destY + y, c);
        }

        public bool LoadImage(byte[] data) { return LoadImage(data, false); }
        // PNG or JPEG data (told by the first bytes), as Unity takes; other data leaves the texture as it was and gives false.
        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            bool png = data != null && data.Length > 8 && data.Take(8).SequenceEqual(Png.Signature);
            bool jpeg = data != null && data.Length > 3 && data[0] == 0xFF && data[1] == 0xD8 && data[2] == 0xFF;
            if (!png && !jpeg) return false;
            StbImageSharp.ImageResult image;
            try { image = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
            catch (Exception e) { Debug.LogWarning("Image not decoded: " + e.Message); return false; }
            int w = image.Width, h = image.Height;
            var decoded = new Color32[w * h];
            byte[] d = image.Data;
            // The decoder gives the top row first.
            for (int row = 0; row < h; row++)
                for (int x = 0, i = row * w * 4; x < w; x++, i += 4) decoded[(h - 1 - row) * w + x] = new Color32(d[i], d[i + 1], d[i + 2], d[i + 3]);
            m_Width = w; m_Height = h; pixels = decoded;
            return true;
        }

        public byte[] EncodeToPNG() { return Png.Encode(m_Width, m_Height, Pixels); }
    }

    // PNG writing (RGBA8).
    static class Png
    {
        internal static readonly byte[] Signature = { 137, 80, 78, 71, 13, 10, 26, 10 };

        public static byte[] Encode(int width, int height, Color32[] pixels)
        {
            var raw = new MemoryStream();
            for (int row = 0; row < height; row++)
            {
                raw.WriteByte(0);
                int y = height - 1 - row;
                for (int x = 0; x < width; x++) { Color32 p = pixels[y * width + x]; raw.WriteByte(p.r); raw.WriteByte(p.g); raw.WriteByte(p.b); raw.WriteByte(p.a); }
            }
            var z = new MemoryStream();
            using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true)) { raw.Position = 0; raw.CopyTo(zs); }
            var png = new MemoryStream();
            png.Write(Signature, 0, 8);
            var ihdr = new byte[13];
            PutBigEndian(ihdr, 0, width); PutBigEndian(ihdr, 4, height);
            ihdr[8] = 8; ihdr[9] = 6;
            Chunk(png, "IHDR", ihdr);
            Chunk(png, "IDAT", z.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void PutBigEndian(byte[] d, int i, int v) { d[i] = (byte)(v >> 24); d[i + 1] = (byte)(v >> 16); d[i + 2] = (byte)(v >> 8); d[i + 3] = (byte)v; }

        static void Chunk(Stream s, string type, byte[] body)
        {
            var head = new byte[8];
            PutBigEndian(head, 0, body.Length);
            byte[] t = System.Text.Encoding.ASCII.GetBytes(type);
            Array.Copy(t, 0, head, 4, 4);
            s.Write(head, 0, 8);
            s.Write(body, 0, body.Length);
            var crc = new byte[4];
            PutBigEndian(crc, 0, (int)Crc32.Compute(t.Concat(body)));
            s.Write(crc, 0, 4);
        }
    }

    static class Crc32
    {
        static readonly uint[] Table = Enumerable.Range(0, 256).Select(n =>
        {
            uint c = (uint)n;
            for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
            return c;
        }).ToArray();

        public static uint Compute(IEnumerable<byte> bytes)
        {
            uint c = 0xFFFFFFFFu;
            foreach (byte b in bytes) c = Table[(c ^ b) & 0xFF] ^ (c >> 8);
            return c ^ 0xFFFFFFFFu;
        }
    }

    public sealed class Shader : Object
    {
        [SerializeField] List<string> m_Properties = new List<string>();
        Shader() { }
        internal bool Declares(string property) { return m_Properties != null && m_Properties.Contains(property); }
    }

    public class Material : Object
    {
        [SerializeField] Shader m_Shader;
        [SerializeField] List<string> m_Properties = new List<string>();
        Dictionary<string, float> floats = new Dictionary<string, float>();
        Dictionary<string, Color> colors = new Dictionary<string, Color>();
        int ownerId;

        Material() : this((Shader)null) { }
        public Material(Shader shader) { m_Shader = shader; ownerId = GetInstanceID(); name = shader != null ? shader.name : ""; }
        public Material(Material source) : this(source.m_Shader) { name = source.name; CopyPropertiesFromMaterial(source); }

        // A copy made by Instantiate gets its own property tables on first use.
        void Own()
        {
            if (ownerId == GetInstanceID()) return;
            ownerId = GetInstanceID();
            floats = new Dictionary<string, float>(floats); colors = new Dictionary<string, Color>(colors);
            m_Properties = new List<string>(m_Properties ?? new List<string>());
        }

        public Shader shader { get { return m_Shader; } set { m_Shader = value; } }
        public Color color { get { return HasValue(colors, "_Color") ? GetColor("_Color") : Color.white; } set { SetColor("_Color", value); } }

        bool HasValue<T>(Dictionary<string, T> d, string n) { Own(); return d.ContainsKey(n); }
        public bool HasProperty(string name)
        {
            Own();
            return floats.ContainsKey(name) || colors.ContainsKey(name)
                || m_Properties.Contains(name) || (m_Shader != null && m_Shader.Declares(name));
        }
        public void SetFloat(string name, float value) { Own(); floats[name] = value; }
        public float GetFloat(string name) { Own(); return floats.TryGetValue(name, out float v) ? v : 0f; }
        public void SetInt(string name, int value) { SetFloat(name, value); }
        public int GetInt(string name) { return (int)GetFloat(name); }
        public void SetColor(string name, Color value) { Own(); colors[name] = value; }
        public Color GetColor(string name) { Own(); return colors.TryGetValue(name, out Color v) ? v : new Color(0, 0, 0, 0); }
        public void CopyPropertiesFromMaterial(Material mat)
        {
            Own(); mat.Own();
            foreach (var p in mat.floats) floats[p.Key] = p.Value;
            foreach (var p in mat.colors) colors[p.Key] = p.Value;
            foreach (var n in mat.m_Properties) if (!m_Properties.Contains(n)) m_Properties.Add(n);
        }
    }

    public class TextMesh : Component
    {
        public string text = "";
        public Color color = Color.white;
        public int fontSize;
        public FontStyle fontStyle;
        public float characterSize = 1f;
        public bool richText = true;
    }

    [RequireComponent(typeof(ParticleSystemRenderer))]
    public sealed class ParticleSystem : Component
    {
        // Unity's defaults. The system is simulated from timestamps: emitting while playing (for `duration` unless it
        // loops) with emission enabled; each particle lives `startLifetime` seconds (scaled time).
        public float duration = 5f;
        public bool loop = true;
        public bool playOnAwake = true;
        public float startLifetime = 5f;
        public float rateOverTime = 10f;
        public int maxParticles = 1000;
        [SerializeField] bool m_EmissionEnabled = true;

        readonly float createdAt = Time.time;
        bool touched, playing, paused;
        float offset, pausedAt, playStart, emitStart, emitStop = float.PositiveInfinity, clearedAt = float.NegativeInfinity;
        bool everPlayed;
        ParticleSystem() { }

        public struct EmissionModule
        {
            internal ParticleSystem system;
            public bool enabled { get { return system.EmissionEnabled; } set { system.SetEmission(value); } }
            public float rateOverTimeMultiplier { get { return system.rateOverTime; } set { system.rateOverTime = value; } }
        }

        public EmissionModule emission { get { Touch(); return new EmissionModule { system = this }; } }

        float Now { get { return paused ? pausedAt : Time.time - offset; } }

        void Touch()
        {
            if (touched) return;
            touched = true;
            if (GetComponent<ParticleSystemRenderer>() == null && gameObject != null) gameObject.AddComponent<ParticleSystemRenderer>();
            if (playOnAwake) { playing = everPlayed = true; playStart = emitStart = createdAt - offset; emitStop = float.PositiveInfinity; }
        }

        internal bool EmissionEnabled { get { Touch(); return m_EmissionEnabled; } }
        internal void SetEmission(bool on)
        {
            Touch();
            if (on == m_EmissionEnabled) return;
            m_EmissionEnabled = on;
            if (on) { emitStart = Now; emitStop = playing ? float.PositiveInfinity : emitStart; }
            else emitStop = Math.Min(emitStop, Now);
        }

        float EmitEnd { get { float end = m_EmissionEnabled ? emitStop : Math.Min(emitStop, emitStart); return loop ? end : Math.Min(end, playStart + duration); } }

        public bool isEmitting { get { Touch(); return playing && !paused && m_EmissionEnabled && Now < EmitEnd; } }
        public bool isPlaying { get { Touch(); return playing && !paused && (isEmitting || particleCount > 0); } }
        public bool isPaused { get { Touch(); return paused; } }
        public bool isStopped { get { Touch(); return !playing && !paused && particleCount == 0; } }
        public float time { get { Touch(); float t = Now - playStart; return everPlayed ? (loop ? Mathf.Repeat(t, duration) : Mathf.Min(t, duration)) : 0f; } }

        public int particleCount
        {
            get
            {
                Touch();
                if (!everPlayed) return 0;
                float now = Now, start = Math.Max(emitStart, clearedAt), end = EmitEnd;
                if (end <= start) return 0;
                if (now >= end + startLifetime) return 0;
                float span = Math.Min(now, end) - Math.Max(start, now - startLifetime);
                return Mathf.Clamp(Mathf.CeilToInt(rateOverTime * span), 1, Math.Max(1, maxParticles));
            }
        }

        IEnumerable<ParticleSystem> Children() { return GetComponentsInChildren<ParticleSystem>(true).Where(p => p != this); }

        public void Play() { Play(true); }
        public void Play(bool withChildren)
        {
            Touch();
            if (paused) { offset = Time.time - pausedAt; paused = false; }
            else if (!isEmitting)
            {
                playing = everPlayed = true;
                playStart = emitStart = Now;
                emitStop = float.PositiveInfinity;
            }
            if (withChildren) foreach (var c in Children()) c.Play(false);
        }

        public void Stop() { Stop(true); }
        public void Stop(bool withChildren)
        {
            Touch();
            if (paused) { offset = Time.time - pausedAt; paused = false; }
            if (playing) { emitStop = Math.Min(emitStop, Now); playing = false; }
            if (withChildren) foreach (var c in Children()) c.Stop(false);
        }

        public void Pause() { Pause(true); }
        public void Pause(bool withChildren)
        {
            Touch();
            if (!paused) { pausedAt = Now; paused = true; }
            if (withChildren) foreach (var c in Children()) c.Pause(false);
        }

        public void Clear() { Clear(true); }
        public void Clear(bool withChildren)
        {
            Touch();
            clearedAt = Now;
            if (withChildren) foreach (var c in Children()) c.Clear(false);
        }

        // Leaves the system paused t seconds into its run, as Unity does.
        public void Simulate(float t, bool withChildren, bool restart)
        {
            Touch();
            float now = Time.time;
            if (restart || !everPlayed)
            {
                playing = everPlayed = true; offset = 0;
                playStart = emitStart = now - t; emitStop = float.PositiveInfinity; clearedAt = float.NegativeInfinity;
                pausedAt = now; paused = true;
            }
            else { pausedAt = Now + t; paused = true; }
            if (withChildren) foreach (var c in Children()) c.Simulate(t, false, restart);
        }
    }

    public sealed class ParticleSystemRenderer : Renderer
    {
        ParticleSystemRenderer() { }
    }
}
