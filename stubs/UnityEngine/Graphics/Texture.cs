// Stand-in for Unity's UnityEngine.Texture, Texture2D, RenderTexture and Cubemap: textures that
// keep their pixels in memory (rows from the bottom, as in Unity). Nothing renders into them, so
// a render texture and the screen hold only what was copied into them.
using System;

namespace UnityEngine
{
    public enum TextureFormat
    {
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5,
    }

    public partial class Texture : Object
    {
        internal int widthValue;
        internal int heightValue;
        private Color32[] pixelData;

        protected Texture()
        {
        }

        /// <summary>Only a render texture can be resized.</summary>
        public virtual int width
        {
            get => widthValue;
            set => throw new NotSupportedException("Setting the width of this texture is not supported.");
        }

        public virtual int height
        {
            get => heightValue;
            set => throw new NotSupportedException("Setting the height of this texture is not supported.");
        }

        /// <summary>The pixels, row by row from the bottom; made on first use.</summary>
        internal Color32[] Pixels
        {
            get
            {
                var count = Math.Max(0, widthValue) * Math.Max(0, heightValue);
                if (pixelData == null || pixelData.Length != count) pixelData = new Color32[count];
                return pixelData;
            }
        }

        internal void DropPixels() => pixelData = null;
    }

    public sealed partial class Texture2D : Texture
    {
        internal TextureFormat format = TextureFormat.RGBA32;

        /// <summary>For the blank textures that the player gives to unset fields.</summary>
        private Texture2D()
        {
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            widthValue = width;
            heightValue = height;
            format = textureFormat;
        }

        /// <summary>Coordinates outside the texture repeat, as with Unity's default wrap mode. A
        /// texture without alpha reads as opaque.</summary>
        public Color GetPixel(int x, int y)
        {
            if (widthValue <= 0 || heightValue <= 0) return Color.clear;
            x = ((x % widthValue) + widthValue) % widthValue;
            y = ((y % heightValue) + heightValue) % heightValue;
            Color c = Pixels[y * widthValue + x];
            if (format == TextureFormat.RGB24) c.a = 1f;
            return c;
        }

        /// <summary>
        /// Copies a rectangle of the active render texture (or of the screen when none is active)
        /// into this texture at (destX, destY). Nothing draws to the screen, so it reads black.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            var from = RenderTexture.active;
            var sourceWidth = from != null ? from.width : Screen.width;
            var sourceHeight = from != null ? from.height : Screen.height;
            var target = Pixels;
            var rectX = (int)source.x;
            var rectY = (int)source.y;
            for (var y = 0; y < (int)source.height; y++)
            {
                for (var x = 0; x < (int)source.width; x++)
                {
                    int sx = rectX + x, sy = rectY + y, dx = destX + x, dy = destY + y;
                    if (sx < 0 || sy < 0 || sx >= sourceWidth || sy >= sourceHeight) continue;
                    if (dx < 0 || dy < 0 || dx >= widthValue || dy >= heightValue) continue;
                    target[dy * widthValue + dx] = from != null ? from.Pixels[sy * sourceWidth + sx] : ScreenCapture.ScreenPixel;
                }
            }
        }

        /// <summary>Uploads to the graphics card in Unity; the pixels are already in place here.</summary>
        public void Apply()
        {
        }
    }

    public partial class RenderTexture : Texture
    {
        /// <summary>The render texture that ReadPixels reads; null is the screen.</summary>
        public static RenderTexture active { get; set; }

        internal int depth;

        public int antiAliasing { get; set; } = 1;
        public bool autoGenerateMips { get; set; } = true;
        public bool useMipMap { get; set; }

        /// <summary>For the blank textures that the player gives to unset fields.</summary>
        private RenderTexture()
        {
        }

        public RenderTexture(int width, int height, int depth)
        {
            widthValue = width;
            heightValue = height;
            this.depth = depth;
        }

        public override int width
        {
            get => widthValue;
            set => widthValue = value;
        }

        public override int height
        {
            get => heightValue;
            set => heightValue = value;
        }

        /// <summary>Frees the pixels; they come back blank on next use.</summary>
        public void Release() => DropPixels();
    }

    public sealed partial class Cubemap : Texture
    {
        /// <summary>For the blank textures that the player gives to unset fields.</summary>
        private Cubemap()
        {
        }
    }
}
