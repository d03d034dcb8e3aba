// Stand-in for the Unity engine: textures, sprites and materials. Blank placeholders that hold their size, pixels and properties; no GPU.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A blank placeholder texture is one pixel square.</summary>
    public class Texture : Object
    {
        protected Texture() : this(1, 1) { }

        internal Texture(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public int width { get; }
        public int height { get; }
    }

    /// <summary>Pixels held in memory, all clear until read or written.</summary>
    public class Texture2D : Texture
    {
        readonly Color[] pixels;

        public Texture2D(int width, int height) : base(width, height)
        {
            pixels = new Color[width * height];
        }

        public Color GetPixel(int x, int y)
        {
            x = Mathf.Clamp(x, 0, width - 1);
            y = Mathf.Clamp(y, 0, height - 1);
            return pixels[y * width + x];
        }

        /// <summary>Copies from RenderTexture.active, which holds nothing drawn: the pixels read are clear.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                {
                    int px = destX + x, py = destY + y;
                    if (px >= 0 && px < width && py >= 0 && py < height) pixels[py * width + px] = new Color(0f, 0f, 0f, 0f);
                }
        }

        public void Apply() { }
    }

    /// <summary>A render target that nothing is drawn into.</summary>
    public class RenderTexture : Texture
    {
        RenderTexture(int width, int height) : base(width, height) { }

        public static RenderTexture active { get; set; }

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer) { return new RenderTexture(width, height); }

        public static void ReleaseTemporary(RenderTexture temp) { }
    }

    /// <summary>A blank placeholder sprite covers one pixel.</summary>
    public class Sprite : Object
    {
        Sprite() { }

        public Rect rect { get { return new Rect(0f, 0f, 1f, 1f); } }
    }

    /// <summary>Holds the textures and numbers set on it by property name.</summary>
    public class Material : Object
    {
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        Material() { }

        public Texture mainTexture
        {
            get
            {
                Texture t;
                return textures.TryGetValue("_MainTex", out t) ? t : null;
            }
        }

        public void SetTexture(string propertyName, Texture texture) { textures[propertyName] = texture; }

        public void SetFloat(string propertyName, float value) { floats[propertyName] = value; }
    }
}
