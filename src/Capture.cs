/*
 * Saves the render texture rt as a PNG named textureName in the Art folder under
 * Application.dataPath, overwriting any file of that name. It reads through an ARGB32 copy, so
 * alpha is kept, unlike the RGB24 copy in ArtController.SaveDepth.
 */
using UnityEngine;

public class Capture : MonoBehaviour
{
    public RenderTexture rt;
    public string textureName = "DepthTexture.png";

    public void SaveTexture()
    {
        var bytes = toTexture2D(rt).EncodeToPNG();

        System.IO.File.WriteAllBytes(Application.dataPath + "/Art/" + textureName, bytes);
    }

    private Texture2D toTexture2D(RenderTexture rTex)
    {
        Texture2D tex = new Texture2D(rt.width, rt.height, TextureFormat.ARGB32, false);
        RenderTexture.active = rTex;
        tex.ReadPixels(new Rect(0, 0, rTex.width, rTex.height), 0, 0);
        tex.Apply();
        return tex;
    }
}
