// Stand-in for Unity's textures and Graphics.Blit, drawn and encoded with SkiaSharp.
using SkiaSharp;

namespace UnityEngine
{
    public class Texture : Object
    {
        internal SKBitmap bitmap;

        public int width { get { return bitmap == null ? 0 : bitmap.Width; } }

        public int height { get { return bitmap == null ? 0 : bitmap.Height; } }

        internal override void OnDestroy()
        {
            bitmap.Dispose();
            bitmap = null;
        }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { bitmap = new SKBitmap(width, height); }

        public bool LoadImage(byte[] data)
        {
            SKBitmap decoded = SKBitmap.Decode(data);
            if (decoded == null)
            {
                return false;
            }
            bitmap.Dispose();
            bitmap = decoded;
            return true;
        }

        // Copies the rectangle of RenderTexture.active to (destX, destY) of this texture.
        public void ReadPixels(Rect source, int destX, int destY)
        {
            using (SKCanvas canvas = new SKCanvas(bitmap))
            {
                canvas.DrawBitmap(RenderTexture.active.bitmap, SKRect.Create(source.x, source.y, source.width, source.height),
                                  SKRect.Create(destX, destY, source.width, source.height));
            }
        }

        /// <summary>
        /// Does nothing here, because drawing goes straight into the bitmap, while Unity's Apply
        /// uploads changed pixels to the GPU.
        /// </summary>
        public void Apply() { }

        public byte[] EncodeToJPG()
        {
            using (SKData data = bitmap.Encode(SKEncodedImageFormat.Jpeg, 75))
            {
                return data.ToArray();
            }
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active;

        /// <summary>
        /// The depth argument is ignored here, while Unity would create a depth buffer with that
        /// many bits.
        /// </summary>
        public RenderTexture(int width, int height, int depth) { bitmap = new SKBitmap(width, height); }
    }

    public static class Graphics
    {
        // Draws the source scaled to the whole of dest.
        public static void Blit(Texture source, RenderTexture dest)
        {
            using (SKCanvas canvas = new SKCanvas(dest.bitmap))
            {
                canvas.DrawBitmap(source.bitmap, SKRect.Create(dest.width, dest.height));
            }
        }
    }

    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }
}
