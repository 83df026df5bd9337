using UnityEngine;

[ExecuteAlways]

public class SkyRender : MonoBehaviour
{
    public RenderTexture SkyMaskRT;
    public int divide;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // Resizes every frame, in edit mode too, so the mask follows the screen size.
        Resize(SkyMaskRT);
           
    }
    /// <summary>
    /// Release is needed before changing size. Integer division, e.g. 1920/4 = 480. divide must not
    /// be 0.
    /// </summary>
    private void Resize(RenderTexture renderTexture)
    {
        if (renderTexture)
        {
            renderTexture.Release();
            renderTexture.width = Screen.width / divide;
            renderTexture.height = Screen.height / divide;

        }
    }
}
