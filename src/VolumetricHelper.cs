/*
 * Each frame, projects the point one unit along the sun's forward direction from currentCamera
 * into viewport space and publishes its x and y as _Middle.
 */
using UnityEngine;

//Helper lightning.
[ExecuteInEditMode]
public class VolumetricHelper : MonoBehaviour
{

    public Camera currentCamera;


  
    void Update()
    {


        Vector3 direction = RenderSettings.sun.transform.forward;
        Vector3 worldPos = currentCamera.transform.position + direction;
        // Viewport coordinates run from (0, 0) at bottom-left to (1, 1) at top-right while the
        // point is on screen.
        Vector3 viewportPos = currentCamera.WorldToViewportPoint(worldPos);

     

        Shader.SetGlobalVector("_Middle", new Vector4(viewportPos.x,viewportPos.y,0,0));
    }
}
