/*
 * Republishes carlight as the global _CarLightColor every frame, in edit mode too.
 */
using UnityEngine;

[ExecuteAlways]
public class CarLightColor : MonoBehaviour
{
    public Color carlight;
    void Update()
    {
        Shader.SetGlobalColor("_CarLightColor", carlight);
    }
}
