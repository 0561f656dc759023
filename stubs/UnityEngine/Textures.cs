// Stand-in for the Unity engine: textures are plain pixel arrays, row-major with y = 0 at the
// bottom; the host paints RenderTexture.pixels.
namespace UnityEngine
{
    public enum TextureFormat
    {
        ARGB32 = 5
    }

    public class RenderTexture
    {
        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
            pixels = new Color32[width * height];
        }

        public static RenderTexture active { get; set; }

        public int width { get; }

        public int height { get; }

        /// <summary>
        /// Host API: the texture's contents, painted by the host; starts all zero.
        /// </summary>
        public Color32[] pixels { get; }
    }

    public class Texture2D
    {
        private readonly Color32[] pixels;

        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            this.width = width;
            this.height = height;
            pixels = new Color32[width * height];
        }

        public int width { get; }

        public int height { get; }

        // Copies the source rectangle of RenderTexture.active to (destX, destY), clipped to both.
        public void ReadPixels(Rect source, int destX, int destY)
        {
            RenderTexture from = RenderTexture.active;
            if (from == null)
            {
                throw new System.InvalidOperationException("ReadPixels needs RenderTexture.active.");
            }
            for (int y = 0; y < (int)source.height; y++)
            {
                for (int x = 0; x < (int)source.width; x++)
                {
                    int sx = (int)source.x + x, sy = (int)source.y + y, dx = destX + x, dy = destY + y;
                    if (Inside(sx, sy, from.width, from.height) && Inside(dx, dy, width, height))
                    {
                        pixels[dy * width + dx] = from.pixels[sy * from.width + sx];
                    }
                }
            }
        }

        public void Apply()
        {
        }

        public Color32[] GetPixels32() => (Color32[])pixels.Clone();

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            if (!Inside(x, y, width, height) || blockWidth < 0 || blockHeight < 0 || x + blockWidth > width || y + blockHeight > height)
            {
                throw new System.ArgumentException("GetPixels block is outside the texture.");
            }
            Color[] block = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
            {
                for (int i = 0; i < blockWidth; i++)
                {
                    block[j * blockWidth + i] = pixels[(y + j) * width + x + i];
                }
            }
            return block;
        }

        private static bool Inside(int x, int y, int w, int h) => x >= 0 && y >= 0 && x < w && y < h;
    }
}
