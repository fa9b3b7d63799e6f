// Stand-in for the Unity engine: Camera, Light, Renderer, Material, Shader, textures, TextMesh, Font, Gizmos (values held, nothing drawn).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        /// <summary>
        /// Always computed from Screen and read-only, whereas Unity's Camera.aspect can also be
        /// set.
        /// </summary>
        public float aspect => (float)Screen.width / Screen.height;

        // The first enabled camera tagged "MainCamera" on an active object.
        public static Camera main => World.Find<Camera>(false).FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));

        // A ray from the near plane through the viewport point ((0,0) bottom left, (1,1) top right).
        public Ray ViewportPointToRay(Vector3 p)
        {
            float ty = Mathf.Sin(fieldOfView * 0.5f * Mathf.Deg2Rad) / Mathf.Cos(fieldOfView * 0.5f * Mathf.Deg2Rad);
            var local = new Vector3((2f * p.x - 1f) * ty * aspect, (2f * p.y - 1f) * ty, 1f);
            var t = transform;
            Vector3 dir = t.rotation * local.normalized;
            return new Ray(t.position + t.rotation * local * nearClipPlane, dir);
        }
    }

    public enum LightType { Spot = 0, Directional = 1, Point = 2 }

    public sealed class Light : Behaviour
    {
        public LightType type { get; set; } = LightType.Point;
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
        public float range { get; set; } = 10f;
        public float spotAngle { get; set; } = 30f;
    }

    public class Renderer : Component
    {
        Material shared;

        public bool enabled { get; set; } = true;
        public Material sharedMaterial { get => shared; set => shared = value; }

        // The renderer's own copy of its material, made on first use (as Unity does).
        public Material material
        {
            get
            {
                if (shared != null && !ReferenceEquals(shared.owner, this))
                {
                    shared = new Material(shared) { owner = this };
                    shared.name = shared.name + " (Instance)";
                }
                return shared;
            }
            set { shared = value; }
        }
    }

    public sealed class MeshRenderer : Renderer { }

    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> byName = new Dictionary<string, Shader>();
        /// <summary>
        /// Any name yields a shader, created on first request and cached, whereas Unity's
        /// Shader.Find returns null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name)
        {
            if (!byName.TryGetValue(name, out var s) || !Alive(s)) byName[name] = s = new Shader { name = name };
            return s;
        }
    }

    public sealed class Material : Object
    {
        static Material defaultMaterial;
        internal Renderer owner;
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        public Shader shader { get; set; }
        public Color color { get; set; } = Color.white;

        public Material(Shader shader) { this.shader = shader; name = ""; }
        public Material(Material source)
        {
            shader = source.shader;
            color = source.color;
            name = source.name;
            foreach (var kv in source.floats) floats[kv.Key] = kv.Value;
        }

        public void SetFloat(string name, float value) { floats[name] = value; }

        internal static Material Default =>
            Alive(defaultMaterial) ? defaultMaterial : defaultMaterial = new Material(Shader.Find("Standard")) { name = "Default-Material" };
    }

    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
    public enum TextureWrapMode { Repeat = 0, Clamp = 1 }
    public enum TextureFormat { RGBA32 = 4 }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; } = TextureWrapMode.Repeat;
    }

    public sealed class Texture2D : Texture
    {
        static Texture2D white;
        readonly Color[] pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[Math.Max(0, width * height)];
        }
        /// <summary>
        /// The format and mipChain arguments are ignored, so the texture is the same as one made
        /// with only the size.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height) { }

        public static Texture2D whiteTexture
        {
            get
            {
                if (!Alive(white))
                {
                    white = new Texture2D(4, 4) { name = "UnityWhite" };
                    for (int i = 0; i < white.pixels.Length; i++) white.pixels[i] = Color.white;
                }
                return white;
            }
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = color;
        }

        public Color GetPixel(int x, int y)
        {
            if (width == 0 || height == 0) return Color.clear;
            if (wrapMode == TextureWrapMode.Repeat) { x = ((x % width) + width) % width; y = ((y % height) + height) % height; }
            else { x = Math.Clamp(x, 0, width - 1); y = Math.Clamp(y, 0, height - 1); }
            return pixels[y * width + x];
        }

        public void SetPixels(Color[] colors)
        {
            if (colors == null || colors.Length < pixels.Length) throw new ArgumentException("Array size must be at least width*height");
            Array.Copy(colors, pixels, pixels.Length);
        }

        /// <summary>
        /// Empty: pixels are read straight from the array, whereas Unity's Apply uploads the
        /// changes to the GPU.
        /// </summary>
        public void Apply() { }
    }

    public enum TextAlignment { Left = 0, Center = 1, Right = 2 }

    [RequireComponent(typeof(MeshRenderer))]
    public sealed class TextMesh : Component
    {
        public Font font { get; set; }
        public string text { get; set; } = "";
        public int fontSize { get; set; }
        public float characterSize { get; set; } = 1f;
        public TextAnchor anchor { get; set; } = TextAnchor.UpperLeft;
        public TextAlignment alignment { get; set; } = TextAlignment.Left;
        public Color color { get; set; } = Color.white;
    }

    public sealed class Font : Object
    {
        Material fontMaterial;
        public Material material => fontMaterial ??= new Material(Shader.Find("GUI/Text Shader")) { name = "Font Material" };
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        /// <summary>
        /// Draws nothing, whereas Unity draws the ray in the Scene view.
        /// </summary>
        public static void DrawRay(Vector3 from, Vector3 direction) { }
    }
}
