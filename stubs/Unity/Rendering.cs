// Stand-in for Unity's rendering objects (engine): renderers, materials, shaders, textures, sprites, fonts, cameras hold the values the code sets and draw nothing.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, R16 = 9, DXT1 = 10, DXT5 = 12, RGBA4444 = 13, BGRA32 = 14, RHalf = 15, RGHalf = 16, RGBAHalf = 17, RFloat = 18, RGFloat = 19, RGBAFloat = 20, ETC_RGB4 = 34, ETC2_RGBA8 = 47, ASTC_4x4 = 48 }
    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, Shadowmap = 3, RGB565 = 4, ARGB4444 = 5, ARGB1555 = 6, Default = 7, ARGB2101010 = 8, DefaultHDR = 9, ARGBFloat = 11, RGFloat = 12, RGHalf = 13, RFloat = 14, RHalf = 15, R8 = 16 }
    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
    public enum TextureWrapMode { Repeat = 0, Clamp = 1, Mirror = 2, MirrorOnce = 3 }
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    public class Texture : Object
    {
        internal int m_width, m_height;
        public virtual int width { get { return m_width; } set { m_width = value; } }
        public virtual int height { get { return m_height; } set { m_height = value; } }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; } = TextureWrapMode.Repeat;
        protected Texture() { }
    }

    public sealed class Texture2D : Texture
    {
        Color[] m_pixels;
        public TextureFormat format { get; private set; }
        internal Texture2D() : this(2, 2) { }
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height, textureFormat, mipChain, false) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
        {
            m_width = width; m_height = height; format = textureFormat; m_pixels = new Color[width * height];
        }
        internal override Object CloneAsset() { var t = (Texture2D)base.CloneAsset(); t.m_pixels = (Color[])m_pixels.Clone(); return t; }

        int Index(int x, int y)
        {
            if (wrapMode == TextureWrapMode.Repeat) { x = ((x % m_width) + m_width) % m_width; y = ((y % m_height) + m_height) % m_height; }
            else { x = Mathf.Clamp(x, 0, m_width - 1); y = Mathf.Clamp(y, 0, m_height - 1); }
            return y * m_width + x;
        }
        public Color GetPixel(int x, int y) { return m_pixels.Length == 0 ? Color.clear : m_pixels[Index(x, y)]; }
        public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < m_width && y < m_height) m_pixels[y * m_width + x] = color; }
        public Color[] GetPixels() { return (Color[])m_pixels.Clone(); }
        /// <summary>
        /// This overload ignores miplevel and always returns the full-size pixel array, unlike
        /// Unity, which returns the smaller array of the requested mip level.
        /// </summary>
        public Color[] GetPixels(int miplevel) { return GetPixels(); }
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            var r = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++) for (int i = 0; i < blockWidth; i++) r[j * blockWidth + i] = m_pixels[(y + j) * m_width + x + i];
            return r;
        }
        public void SetPixels(Color[] colors) { Array.Copy(colors, m_pixels, Math.Min(colors.Length, m_pixels.Length)); }
        public void SetPixels(Color[] colors, int miplevel) { SetPixels(colors); }
        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            for (int j = 0; j < blockHeight; j++) for (int i = 0; i < blockWidth; i++) m_pixels[(y + j) * m_width + x + i] = colors[j * blockWidth + i];
        }
        public void SetPixels32(Color32[] colors) { for (int i = 0; i < colors.Length && i < m_pixels.Length; i++) m_pixels[i] = colors[i]; }
        /// <summary>
        /// Every Apply overload does nothing in this stub, unlike Unity, which uploads pixel
        /// changes to the GPU; here SetPixel changes are seen by later reads without it.
        /// </summary>
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
        /// <summary>
        /// Both ReadPixels overloads leave the pixels unchanged in this stub, unlike Unity, which
        /// copies them from the active render target.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps) { }

        public byte[] EncodeToPNG()
        {
            var raw = new MemoryStream();
            for (int y = m_height - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (int x = 0; x < m_width; x++)
                {
                    Color32 c = m_pixels[y * m_width + x];
                    raw.WriteByte(c.r); raw.WriteByte(c.g); raw.WriteByte(c.b); raw.WriteByte(c.a);
                }
            }
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            var ihdr = new byte[13];
            BE(ihdr, 0, (uint)m_width); BE(ihdr, 4, (uint)m_height); ihdr[8] = 8; ihdr[9] = 6;
            Chunk(png, "IHDR", ihdr);
            var z = new MemoryStream();
            using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true)) raw.WriteTo(zs);
            Chunk(png, "IDAT", z.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }
        static void BE(byte[] b, int o, uint v) { b[o] = (byte)(v >> 24); b[o + 1] = (byte)(v >> 16); b[o + 2] = (byte)(v >> 8); b[o + 3] = (byte)v; }
        static void Chunk(Stream s, string type, byte[] data)
        {
            var len = new byte[4]; BE(len, 0, (uint)data.Length); s.Write(len, 0, 4);
            var td = new byte[4 + data.Length];
            for (int i = 0; i < 4; i++) td[i] = (byte)type[i];
            Array.Copy(data, 0, td, 4, data.Length);
            s.Write(td, 0, td.Length);
            uint crc = 0xFFFFFFFF;
            foreach (var b in td) { crc ^= b; for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1; }
            var c = new byte[4]; BE(c, 0, crc ^ 0xFFFFFFFF); s.Write(c, 0, 4);
        }
    }

    public sealed class Texture3D : Texture
    {
        Color[] m_pixels;
        public int depth { get; private set; }
        internal Texture3D() : this(1, 1, 1, TextureFormat.RGBA32, false) { }
        public Texture3D(int width, int height, int depth, TextureFormat format, bool mipChain) { m_width = width; m_height = height; this.depth = depth; m_pixels = new Color[width * height * depth]; }
        public Color[] GetPixels() { return (Color[])m_pixels.Clone(); }
        public void SetPixels(Color[] colors) { Array.Copy(colors, m_pixels, Math.Min(colors.Length, m_pixels.Length)); }
        public void Apply() { }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }
        public RenderTextureFormat format { get; set; }
        public int depth { get; set; }
        public int antiAliasing { get; set; } = 1;
        public bool useMipMap { get; set; }
        internal RenderTexture() { }
        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) { m_width = width; m_height = height; this.depth = depth; this.format = format; }
        /// <summary>
        /// Create and IsCreated always return true here, even before Create or after Release,
        /// unlike Unity, where IsCreated is false until the texture has been created.
        /// </summary>
        public bool Create() { return true; }
        public void Release() { }
        public bool IsCreated() { return true; }
    }

    public static class Graphics
    {
        /// <summary>
        /// Every Blit overload and CopyTexture has an empty body, so the destination keeps its old
        /// contents, unlike Unity, which draws or copies the source into it.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest) { }
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass) { }
        public static void Blit(Texture source, Material mat) { }
        public static void Blit(Texture source, Material mat, int pass) { }
        public static void CopyTexture(Texture src, Texture dst) { }
    }

    public sealed class Shader : Object
    {
        static readonly Dictionary<string, int> s_ids = new Dictionary<string, int>();
        internal Shader() { }
        /// <summary>
        /// Find never returns null in this stub, unlike Unity, which returns null for a shader name
        /// it cannot find.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
        public static int PropertyToID(string name)
        {
            lock (s_ids) { if (!s_ids.TryGetValue(name, out var id)) s_ids[name] = id = s_ids.Count + 1; return id; }
        }
        internal static string NameOf(int id) { lock (s_ids) foreach (var kv in s_ids) if (kv.Value == id) return kv.Key; return "#" + id; }
        /// <summary>
        /// renderQueue is fixed at 2000 and isSupported is always true in this stub, while Unity
        /// reads both from the actual shader.
        /// </summary>
        public int renderQueue { get { return 2000; } }
        public bool isSupported { get { return true; } }
    }

    public class Material : Object
    {
        Dictionary<string, object> m_props = new Dictionary<string, object>();
        HashSet<string> m_keywords = new HashSet<string>();
        int m_renderQueue = -1;
        public Shader shader { get; set; }
        internal Material() { }
        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
        public Material(Material source)
        {
            shader = source.shader; name = source.name; m_renderQueue = source.m_renderQueue;
            m_props = new Dictionary<string, object>(source.m_props); m_keywords = new HashSet<string>(source.m_keywords);
        }
        internal override Object CloneAsset() { var m = (Material)base.CloneAsset(); m.m_props = new Dictionary<string, object>(m_props); m.m_keywords = new HashSet<string>(m_keywords); return m; }
        public int renderQueue { get { return m_renderQueue < 0 ? (shader != null ? shader.renderQueue : 2000) : m_renderQueue; } set { m_renderQueue = value; } }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

        T Get<T>(string n, T d) { return m_props.TryGetValue(n, out var v) && v is T t ? t : d; }
        public void SetFloat(string n, float v) { m_props[n] = v; }
        public void SetFloat(int id, float v) { SetFloat(Shader.NameOf(id), v); }
        public float GetFloat(string n) { return m_props.TryGetValue(n, out var v) ? (v is int i ? i : v is float f ? f : 0f) : 0f; }
        public float GetFloat(int id) { return GetFloat(Shader.NameOf(id)); }
        public void SetInt(string n, int v) { m_props[n] = (float)v; }
        public void SetInt(int id, int v) { SetInt(Shader.NameOf(id), v); }
        public int GetInt(string n) { return (int)GetFloat(n); }
        public int GetInt(int id) { return GetInt(Shader.NameOf(id)); }
        public void SetColor(string n, Color v) { m_props[n] = v; }
        public void SetColor(int id, Color v) { SetColor(Shader.NameOf(id), v); }
        public Color GetColor(string n) { return m_props.TryGetValue(n, out var v) ? (v is Color c ? c : v is Vector4 w ? (Color)w : Color.clear) : (n == "_Color" ? Color.white : Color.clear); }
        public Color GetColor(int id) { return GetColor(Shader.NameOf(id)); }
        public void SetVector(string n, Vector4 v) { m_props[n] = v; }
        public void SetVector(int id, Vector4 v) { SetVector(Shader.NameOf(id), v); }
        public Vector4 GetVector(string n) { return m_props.TryGetValue(n, out var v) ? (v is Vector4 w ? w : v is Color c ? (Vector4)c : Vector4.zero) : Vector4.zero; }
        public Vector4 GetVector(int id) { return GetVector(Shader.NameOf(id)); }
        public void SetTexture(string n, Texture v) { m_props[n] = v; }
        public void SetTexture(int id, Texture v) { SetTexture(Shader.NameOf(id), v); }
        public Texture GetTexture(string n) { return Get<Texture>(n, null); }
        public Texture GetTexture(int id) { return GetTexture(Shader.NameOf(id)); }
        /// <summary>
        /// HasProperty is true here only for names set on this material, unlike Unity, which checks
        /// the properties the shader declares whether or not they were set.
        /// </summary>
        public bool HasProperty(string n) { return m_props.ContainsKey(n); }
        public bool HasProperty(int id) { return HasProperty(Shader.NameOf(id)); }
        public void EnableKeyword(string k) { m_keywords.Add(k); }
        public void DisableKeyword(string k) { m_keywords.Remove(k); }
        public bool IsKeywordEnabled(string k) { return m_keywords.Contains(k); }
    }

    public sealed class Sprite : Object
    {
        internal Sprite() { texture = new Texture2D(2, 2); rect = new Rect(0, 0, 2, 2); pivot = new Vector2(1, 1); }
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Rect textureRect { get { return rect; } }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;
        public Bounds bounds { get { return new Bounds(new Vector3((rect.width / 2f - pivot.x) / pixelsPerUnit, (rect.height / 2f - pivot.y) / pixelsPerUnit, 0f), new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f)); } }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f); }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit, name = texture != null ? texture.name : "" };
        }
    }

    public sealed class Font : Object
    {
        public Font() { }
        public Font(string name) { this.name = name; }
        public Material material { get; set; }
        public int fontSize { get { return 16; } }
        public bool dynamic { get { return true; } }
    }
    public enum FontStyle { Normal = 0, Bold = 1, Italic = 2, BoldAndItalic = 3 }

    public class TextAsset : Object
    {
        readonly byte[] m_bytes;
        public TextAsset() : this("") { }
        public TextAsset(string text) { m_bytes = System.Text.Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes) { m_bytes = bytes; }
        public string text { get { return System.Text.Encoding.UTF8.GetString(m_bytes); } }
        public byte[] bytes { get { return m_bytes; } }
        public override string ToString() { return text; }
    }

    public class Renderer : Component
    {
        Material[] m_materials = new Material[0];
        internal bool m_enabled = true;
        public bool enabled { get { return m_enabled; } set { m_enabled = value; } }
        /// <summary>
        /// isVisible here depends only on enabled and active state, unlike Unity, where it tells
        /// whether any camera renders this renderer.
        /// </summary>
        public bool isVisible { get { return m_enabled && gameObject.activeInHierarchy; } }
        public Material sharedMaterial { get { return m_materials.Length > 0 ? m_materials[0] : null; } set { if (m_materials.Length == 0) m_materials = new Material[1]; m_materials[0] = value; } }
        public Material material
        {
            get
            {
                var m = sharedMaterial;
                if (m != null && !m_instanced) { m = new Material(m); m.name = sharedMaterial.name + " (Instance)"; m_materials[0] = m; m_instanced = true; }
                return m;
            }
            set { sharedMaterial = value; m_instanced = false; }
        }
        [NonSerialized] bool m_instanced;
        public Material[] sharedMaterials { get { return (Material[])m_materials.Clone(); } set { m_materials = (Material[])value.Clone(); } }
        public Material[] materials { get { return (Material[])m_materials.Clone(); } set { m_materials = (Material[])value.Clone(); } }
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public int sortingLayerID { get; set; }
        /// <summary>
        /// bounds is a zero-size box at the transform position in this stub, unlike Unity, which
        /// gives the world-space bounds of the drawn geometry.
        /// </summary>
        public Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }
    public class MeshRenderer : Renderer { }
    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }
    public sealed class TrailRenderer : Renderer
    {
        public float time { get; set; } = 5f;
        public void Clear() { }
    }

    public sealed class Camera : Behaviour
    {
        /// <summary>
        /// Falls back to the first enabled camera without the MainCamera tag, unlike Unity, where
        /// Camera.main returns null when no enabled camera has that tag.
        /// </summary>
        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (var go in UnityHost.AllObjects)
                {
                    if (!go.activeInHierarchy) continue;
                    var c = go.GetComponent<Camera>();
                    if (c == null || !c.enabled) continue;
                    if (go.CompareTag("MainCamera")) return c;
                    if (first == null) first = c;
                }
                return first;
            }
        }
        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 1f;
        public float aspect { get { return pixelHeight == 0 ? 1f : (float)pixelWidth / pixelHeight; } }
        public RenderTexture targetTexture { get; set; }
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
        public Rect pixelRect { get { var r = rect; return new Rect(r.x * ScreenW, r.y * ScreenH, r.width * ScreenW, r.height * ScreenH); } }
        public int pixelWidth { get { return (int)pixelRect.width; } }
        public int pixelHeight { get { return (int)pixelRect.height; } }
        public int cullingMask { get; set; } = -1;
        public int eventMask { get; set; } = -1;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
        public float depth { get; set; }
        int ScreenW { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
        int ScreenH { get { return targetTexture != null ? targetTexture.height : Screen.height; } }

        // Plain orthographic mapping: the camera's view is 2*orthographicSize high, centred on its position.
        float UnitsPerPixel { get { var h = pixelRect.height; return h == 0 ? 0f : 2f * orthographicSize / h; } }
        /// <summary>
        /// The screen, viewport and world mappings are always orthographic here, even when
        /// orthographic is false, unlike Unity, which then uses a perspective projection.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var local = transform.InverseTransformPoint(p); var pr = pixelRect; float u = UnitsPerPixel;
            return new Vector3(u == 0 ? 0 : local.x / u + pr.x + pr.width / 2f, u == 0 ? 0 : local.y / u + pr.y + pr.height / 2f, local.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            var pr = pixelRect; float u = UnitsPerPixel;
            return transform.TransformPoint(new Vector3((p.x - pr.x - pr.width / 2f) * u, (p.y - pr.y - pr.height / 2f) * u, p.z));
        }
        public Vector3 WorldToViewportPoint(Vector3 p) { var s = WorldToScreenPoint(p); var pr = pixelRect; return new Vector3((s.x - pr.x) / pr.width, (s.y - pr.y) / pr.height, s.z); }
        public Vector3 ViewportToWorldPoint(Vector3 p) { var pr = pixelRect; return ScreenToWorldPoint(new Vector3(pr.x + p.x * pr.width, pr.y + p.y * pr.height, p.z)); }
        public Vector3 ScreenToViewportPoint(Vector3 p) { var pr = pixelRect; return new Vector3((p.x - pr.x) / pr.width, (p.y - pr.y) / pr.height, p.z); }
        public Vector3 ViewportToScreenPoint(Vector3 p) { var pr = pixelRect; return new Vector3(pr.x + p.x * pr.width, pr.y + p.y * pr.height, p.z); }
        public Ray ScreenPointToRay(Vector3 p) { return new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, 0f)), transform.forward); }
        public Ray ViewportPointToRay(Vector3 p) { return new Ray(ViewportToWorldPoint(new Vector3(p.x, p.y, 0f)), transform.forward); }
        /// <summary>
        /// Render draws nothing in this stub, unlike Unity, which renders the camera's view into
        /// its target.
        /// </summary>
        public void Render() { }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : UnityEngine.EventSystems.UIBehaviour
    {
        public Color color = Color.white;
        public virtual Material material { get; set; }
        public bool raycastTarget = true;
    }
    public class Text : Graphic
    {
        public string text = "";
        public Font font;
        public int fontSize = 14;
        public FontStyle fontStyle;
        public TextAnchor alignment;
    }
}

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft = 0, UpperCenter = 1, UpperRight = 2, MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5, LowerLeft = 6, LowerCenter = 7, LowerRight = 8 }
}
