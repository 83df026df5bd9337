// Stand-in for Unity's UnityEngine.ScreenCapture: nothing is drawn, so a capture is a black
// picture of the screen's size; CaptureScreenshot writes it as a real PNG file at the end of the
// frame, as Unity does.
using System.IO;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public static partial class ScreenCapture
    {
        /// <summary>What every pixel of the screen holds: nothing is rendered.</summary>
        internal static Color32 ScreenPixel => new Color32(0, 0, 0, 255);

        public static Texture2D CaptureScreenshotAsTexture()
        {
            var texture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGBA32, false);
            var pixels = texture.Pixels;
            for (var i = 0; i < pixels.Length; i++) pixels[i] = ScreenPixel;
            return texture;
        }

        /// <summary>superSize multiplies the screen's size.</summary>
        public static void CaptureScreenshot(string filename, int superSize)
        {
            var factor = superSize < 1 ? 1 : superSize;
            var width = Screen.width * factor;
            var height = Screen.height * factor;
            EngineLoop.AddTicker(LoopPhase.LastPostLateUpdate, () =>
            {
                var pixels = new Color32[width * height];
                for (var i = 0; i < pixels.Length; i++) pixels[i] = ScreenPixel;
                File.WriteAllBytes(filename, Png.Encode(width, height, pixels, false));
                return false;
            });
        }
    }
}
