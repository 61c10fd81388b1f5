// Stand-in for the Unity engine (plain replacement written from the callers' use): assets. Materials, shaders,
// textures, fonts and lightmaps keep what is set on them and draw nothing; a text asset holds its file's text.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        public static Shader Find(string name)
        {
            return new Shader { name = name };
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, object> properties = new Dictionary<string, object>();

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader == null ? "" : shader.name;
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            renderQueue = source.renderQueue;
            properties = new Dictionary<string, object>(source.properties);
        }

        public Shader shader { get; set; }
        public int renderQueue { get; set; } = -1;

        public Texture mainTexture
        {
            get { return properties.TryGetValue("_MainTex", out object t) ? t as Texture : null; }
            set { properties["_MainTex"] = value; }
        }

        public Color GetColor(string propertyName)
        {
            return properties.TryGetValue(propertyName, out object c) && c is Color color ? color : new Color(0f, 0f, 0f, 0f);
        }

        public void SetColor(string propertyName, Color color) { properties[propertyName] = color; }
        public void SetFloat(string propertyName, float value) { properties[propertyName] = value; }
        public void SetTexture(string propertyName, Texture texture) { properties[propertyName] = texture; }
        public void SetTextureOffset(string propertyName, Vector2 offset) { properties[propertyName + "_Offset"] = offset; }
        public void SetTextureScale(string propertyName, Vector2 scale) { properties[propertyName + "_Scale"] = scale; }
    }

    public enum FilterMode
    {
        Point,
        Trilinear,
    }

    public enum TextureWrapMode
    {
        Repeat,
        Clamp,
    }

    public enum TextureFormat
    {
        ARGB32 = 5,
    }

    public class Texture : Object
    {
        public int width { get; internal set; }
        public int height { get; internal set; }
        public int anisoLevel { get; set; }
        public FilterMode filterMode { get; set; }
        public TextureWrapMode wrapMode { get; set; }
    }

    /// <summary>A texture whose pixels are held in memory.</summary>
    public class Texture2D : Texture
    {
        private Color[] pixels;

        public Texture2D(int width, int height, TextureFormat format, bool mipmap, bool linear)
        {
            Resize(width, height);
        }

        internal Texture2D()
        {
            Resize(0, 0);
        }

        internal void Resize(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        public Color[] GetPixels()
        {
            return (Color[])pixels.Clone();
        }

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            for (int row = 0; row < blockHeight; row++)
            {
                for (int col = 0; col < blockWidth; col++)
                {
                    int px = x + col;
                    int py = y + row;
                    if (px >= 0 && px < width && py >= 0 && py < height)
                    {
                        pixels[py * width + px] = colors[row * blockWidth + col];
                    }
                }
            }
        }

        public void Apply()
        {
        }
    }

    public class RenderTexture : Texture
    {
        public int antiAliasing { get; set; } = 1;

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer)
        {
            return new RenderTexture { width = width, height = height };
        }

        public static void ReleaseTemporary(RenderTexture temp)
        {
        }
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public class Font : Object
    {
    }

    public enum LightmapsMode
    {
        NonDirectional = 0,
    }

    public sealed class LightmapData
    {
        public Texture2D lightmapFar { get; set; }
    }

    public static class LightmapSettings
    {
        public static LightmapData[] lightmaps { get; set; } = new LightmapData[0];
        public static LightmapsMode lightmapsMode { get; set; }
    }

    /// <summary>Work that finishes on its own; the engine's own operations here are done at once.</summary>
    public class AsyncOperation : YieldInstruction
    {
        public virtual bool isDone { get { return true; } }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public static class Resources
    {
        public static AsyncOperation UnloadUnusedAssets()
        {
            return new AsyncOperation();
        }
    }

    public enum HideFlags
    {
        None = 0,
        HideInHierarchy = 1,
    }

    [System.AttributeUsage(System.AttributeTargets.Class)]
    public sealed class AddComponentMenu : System.Attribute
    {
        public AddComponentMenu(string menuName) { }
    }

    [System.AttributeUsage(System.AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : System.Attribute
    {
    }

    [System.AttributeUsage(System.AttributeTargets.Field | System.AttributeTargets.Property)]
    public sealed class HideInInspector : System.Attribute
    {
    }

    /// <summary>Fields with this attribute are copied by Instantiate whatever their access.</summary>
    [System.AttributeUsage(System.AttributeTargets.Field)]
    public sealed class SerializeField : System.Attribute
    {
    }

    /// <summary>AddComponent adds the named components first when the object lacks them.</summary>
    [System.AttributeUsage(System.AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : System.Attribute
    {
        public RequireComponent(System.Type requiredComponent)
        {
            m_Type0 = requiredComponent;
        }

        internal System.Type m_Type0;
    }
}
