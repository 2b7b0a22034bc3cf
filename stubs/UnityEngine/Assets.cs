// Stand-in for the Unity engine (not Unity): assets and renderers as plain data. Sprites and textures are
// blank placeholders with a size; Texture2D keeps its pixels; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Texture : Object
    {
        [SerializeField] protected int w = 64, h = 64;
        public int width => w;
        public int height => h;
    }

    public class Texture2D : Texture
    {
        Color32[] pixels;
        public Texture2D(int width, int height) { w = width; h = height; pixels = new Color32[width * height]; }
        public void SetPixels32(Color32[] colors) { if (colors.Length != w * h) throw new ArgumentException("Texture2D.SetPixels32: size of data to be filled was larger than the size of data available in the texture"); pixels = (Color32[])colors.Clone(); }
        public Color32[] GetPixels32() => (Color32[])pixels.Clone();
        /// <summary>
        /// Does nothing in this stub, since the pixels set above are already what GetPixels32
        /// returns; Unity's Apply uploads the pixels to the GPU.
        /// </summary>
        public void Apply() { }
        public FilterMode filterMode;
        /// <summary>Reads from RenderTexture.active, which holds nothing drawn: the pixels become blank.</summary>
        public void ReadPixels(Rect source, int destX, int destY) { pixels = new Color32[w * h]; }
        /// <summary>Decodes nothing: keeps the bytes and takes the size of a PNG header when there is one.</summary>
        public bool LoadImage(byte[] data)
        {
            // Only data that looks like PNG is accepted. JPG data, which Unity's LoadImage also
            // decodes, returns false here and leaves the texture unchanged.
            if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
            // Width and height come from the PNG header's IHDR fields as big-endian integers, and
            // the pixels stay blank.
            w = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
            h = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
            pixels = new Color32[w * h];
            return true;
        }
    }

    public enum FilterMode { Point, Bilinear, Trilinear }

    /// <summary>A render target; nothing is rendered into it.</summary>
    public class RenderTexture : Texture
    {
        public static RenderTexture active;
        public RenderTexture(int width, int height, int depth) { w = width; h = height; }
        public void Release() { }
    }

    public static class Graphics
    {
        /// <summary>
        /// Copies nothing in this stub, where Unity renders source into dest.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest) { }
    }

    public class Sprite : Object
    {
        [SerializeField] Rect m_Rect = new Rect(0, 0, 100, 100);
        [SerializeField] float m_PixelsPerUnit = 100f;
        [SerializeField] Texture2D m_Texture;
        public Rect rect => m_Rect;
        public float pixelsPerUnit => m_PixelsPerUnit;
        public Texture2D texture => m_Texture;
        public Bounds bounds => new Bounds(Vector3.zero, new Vector3(m_Rect.width / m_PixelsPerUnit, m_Rect.height / m_PixelsPerUnit, 0));
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) =>
            new Sprite { m_Texture = texture, m_Rect = rect, m_PixelsPerUnit = pixelsPerUnit, name = texture?.name ?? "" };
        /// <summary>A blank placeholder sprite of that size in units (the art is not shipped).</summary>
        public static Sprite Blank(string name, float width = 1f, float height = 1f) =>
            new Sprite { name = name, m_Rect = new Rect(0, 0, width * 100f, height * 100f) };
    }

    public class TextAsset : Object
    {
        readonly string content;
        public TextAsset() : this("") { }
        public TextAsset(string text) { content = text; }
        public string text => content;
        public byte[] bytes => System.Text.Encoding.UTF8.GetBytes(content);
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        public static int PropertyToID(string name) { if (!ids.TryGetValue(name, out int id)) ids[name] = id = ids.Count + 1; return id; }
        /// <summary>
        /// Any name gives a new shader in this stub, even one that does not exist; Unity returns
        /// null for an unknown name.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        readonly Dictionary<int, object> properties = new Dictionary<int, object>();
        readonly HashSet<string> keywords = new HashSet<string>();
        public Shader shader;
        public int renderQueue = 2000;
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source)
        {
            shader = source.shader; renderQueue = source.renderQueue; name = source.name;
            foreach (var p in source.properties) properties[p.Key] = p.Value;
            keywords.UnionWith(source.keywords);
        }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public void SetColor(string name, Color c) => SetColor(Shader.PropertyToID(name), c);
        public void SetColor(int id, Color c) => properties[id] = c;
        public Color GetColor(string name) => GetColor(Shader.PropertyToID(name));
        public Color GetColor(int id) => properties.TryGetValue(id, out var v) ? (Color)v : Color.white;
        public void SetInt(string name, int v) => properties[Shader.PropertyToID(name)] = v;
        public int GetInt(string name) => properties.TryGetValue(Shader.PropertyToID(name), out var v) ? (int)v : 0;
        public void SetFloat(string name, float v) => properties[Shader.PropertyToID(name)] = v;
        public void EnableKeyword(string k) => keywords.Add(k);
    }

    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material m_Material;
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        /// <summary>The object's own material instance, made on first use as Unity does.</summary>
        public Material material
        {
            get => m_Material ??= new Material((Shader)null) { name = "Default (Instance)" };
            set => m_Material = value;
        }
        /// <summary>
        /// True whenever the renderer is enabled and its object is active; Unity's isVisible also
        /// needs some camera to see the renderer.
        /// </summary>
        public bool isVisible => m_Enabled && gameObject.activeInHierarchy;
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }

    public enum SpriteDrawMode { Simple, Sliced, Tiled }

    public class SpriteRenderer : Renderer
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] Vector2 m_Size = Vector2.one;
        public SpriteDrawMode drawMode;
        public Sprite sprite { get => m_Sprite; set { m_Sprite = value; if (value != null && drawMode == SpriteDrawMode.Simple) m_Size = value.bounds.size; } }
        public Color color { get => m_Color; set => m_Color = value; }
        /// <summary>The size when drawn sliced or tiled (Unity's SpriteRenderer.size).</summary>
        public Vector2 size { get => m_Size; set { m_Size = value; transform?.Moved(); } }
        internal Vector2 LocalSize => drawMode != SpriteDrawMode.Simple || m_Sprite == null ? m_Size : (Vector2)m_Sprite.bounds.size;
        public override Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale; Vector2 l = LocalSize;
                return new Bounds(transform.position, new Vector3(Mathf.Abs(l.x * s.x), Mathf.Abs(l.y * s.y), 0));
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        Vector3[] points = new Vector3[0];
        public int positionCount { get => points.Length; set => Array.Resize(ref points, value); }
        public void SetPositions(Vector3[] positions) { for (int i = 0; i < positions.Length && i < points.Length; i++) points[i] = positions[i]; }
    }

    [Serializable]
    public struct Keyframe
    {
        public float time, value;
        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    /// <summary>A curve evaluated by linear steps between its keys (no tangents).</summary>
    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys;
        public AnimationCurve() : this(new Keyframe[0]) { }
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys ?? new Keyframe[0]; }
        public static AnimationCurve Linear(float t0, float v0, float t1, float v1) => new AnimationCurve(new Keyframe(t0, v0), new Keyframe(t1, v1));
        public float Evaluate(float t)
        {
            if (keys == null || keys.Length == 0) return 0;
            var k = keys.OrderBy(x => x.time).ToArray();
            if (t <= k[0].time) return k[0].value;
            for (int i = 1; i < k.Length; i++)
                if (t <= k[i].time) return Mathf.Lerp(k[i - 1].value, k[i].value, Mathf.InverseLerp(k[i - 1].time, k[i].time, t));
            return k[k.Length - 1].value;
        }
    }

    public class TouchScreenKeyboard { }
}

namespace UnityEngine.Rendering
{
    public enum CompareFunction { Disabled, Never, Less, Equal, LessEqual, Greater, NotEqual, GreaterEqual, Always }
    public enum StencilOp { Keep, Zero, Replace, IncrementSaturate, DecrementSaturate, Invert, IncrementWrap, DecrementWrap }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class FormerlySerializedAsAttribute : Attribute { public FormerlySerializedAsAttribute(string oldName) { } }
}

namespace UnityEngine.Video
{
    public class VideoPlayer : Behaviour { }
}

namespace UnityEngine.Scripting.APIUpdating
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class MovedFromAttribute : Attribute { public MovedFromAttribute(string sourceNamespace) { } }
}
