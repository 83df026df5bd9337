// Stand-in for Unity's UnityEngine.Graphics: Blit copies the pixels of one render texture into
// another (scaled to the target's size); no shader runs.
namespace UnityEngine
{
    public partial class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest)
        {
            if (source == null || dest == null) return;
            var from = source.Pixels;
            var to = dest.Pixels;
            int sw = source.width, sh = source.height, dw = dest.width, dh = dest.height;
            if (sw <= 0 || sh <= 0) return;
            for (var y = 0; y < dh; y++)
            {
                for (var x = 0; x < dw; x++)
                {
                    to[y * dw + x] = from[(y * sh / dh) * sw + x * sw / dw];
                }
            }
        }
    }
}
