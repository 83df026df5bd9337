/*
 * Turns RenderSettings.fog off just before cameraWithoutFog renders and back on before every other
 * camera, using the render pipeline's per-camera callback.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class NoFog : MonoBehaviour
{
    public Camera cameraWithoutFog;

    private void Start()
    {
        RenderPipelineManager.beginCameraRendering += OnBeginCameraRendering;
       
    }

    private void OnDestroy()
    {
        // Removing the handler keeps the pipeline from calling into a destroyed component.
        RenderPipelineManager.beginCameraRendering -= OnBeginCameraRendering;
    }

    private void OnBeginCameraRendering(ScriptableRenderContext context, Camera camera)
    {
      
        if (camera == cameraWithoutFog)
        {
            
            RenderSettings.fog = false;
        }
        else
        {
            
            // Other cameras always get fog on, whatever the scene's own fog setting was.
            RenderSettings.fog = true;
        }
    }
}
