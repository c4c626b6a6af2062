// Stand-in for Unity's rendering types (Renderer, Material, Shader, textures, Font, Light, RenderSettings, SystemInfo):
// no drawing; they keep the values the game sets.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material instance;
        public bool enabled { get; set; } = true;
        // Unity hands out a material of the renderer's own on first use.
        public Material material { get => instance ??= new Material((Shader)null); set => instance = value; }
    }

    public class MeshRenderer : Renderer { }

    public class Shader : Object
    {
        /// <summary>
        /// Always true in this stub; in Unity it depends on whether the graphics hardware can run
        /// the shader.
        /// </summary>
        public bool isSupported => true;
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public Material(Shader shader) { this.shader = shader; }
        public Shader shader { get; set; }
        public Color color { get; set; } = Color.white;
        public int renderQueue { get; set; } = 2000;
        public void SetFloat(string propertyName, float value) => values[propertyName] = value;
        public void SetColor(string propertyName, Color value) => values[propertyName] = value;
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public void SetPixels(Color[] colors) { }
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void Apply() { }
        /// <summary>
        /// Gives an empty array here, unlike Unity, where EncodeToPNG returns the texture's pixels
        /// as PNG file bytes.
        /// </summary>
        public byte[] EncodeToPNG() => new byte[0];
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) : this(width, height, depth) { }
        public static RenderTexture active { get; set; }
        public int antiAliasing { get; set; } = 1;
    }

    public class Font : Object { }

    public class Light : Behaviour { }

    public static class RenderSettings
    {
        public static Color ambientLight { get; set; } = new Color(0.2f, 0.2f, 0.2f, 1f);
    }

    public static class SystemInfo
    {
        public static bool supportsImageEffects => false;
    }
}
