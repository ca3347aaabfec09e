// Stand-in for Unity's Texture, Texture2D, RenderTexture and Sprite: sizes and pixels kept; a parameterless texture or sprite is a blank placeholder.
namespace UnityEngine
{
    public enum FilterMode
    {
        Point = 0,
        Bilinear = 1,
        Trilinear = 2
    }

    public enum RenderTextureFormat
    {
        ARGB32 = 0,
        Depth = 1,
        ARGBHalf = 2,
        Default = 7,
        DefaultHDR = 9
    }

    public class Texture : Object
    {
        [SerializeField] int m_Width;
        [SerializeField] int m_Height;

        public int anisoLevel = 1;

        public virtual int width { get { return m_Width; } set { m_Width = value; } }
        public virtual int height { get { return m_Height; } set { m_Height = value; } }
    }

    public class Texture2D : Texture
    {
        [SerializeField] Color[] m_Pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            m_Pixels = new Color[width * height];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < width && y < height) m_Pixels[y * width + x] = color;
        }

        /// <summary>
        /// Empty here, while Unity's Apply uploads changed pixels to the GPU; this stub keeps
        /// pixels only in m_Pixels.
        /// </summary>
        public void Apply()
        {
        }
    }

    public class RenderTexture : Texture
    {
        public int depth;
        public RenderTextureFormat format;
        public bool autoGenerateMips = true;

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            this.width = width;
            this.height = height;
            this.depth = depth;
            this.format = format;
        }
    }

    public class Sprite : Object
    {
    }
}
