using UnityEngine;

[ExecuteAlways]
public class Reconstruct : MonoBehaviour
{
    public Camera cam;

    /// <summary>
    /// Runs in edit mode too, so shaders that rebuild world positions from view space get the
    /// current inverse view matrix every frame.
    /// </summary>
    void Update()
    {
        Shader.SetGlobalMatrix("_InverseView", cam.cameraToWorldMatrix);
    }
}
