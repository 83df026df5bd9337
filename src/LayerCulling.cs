/*
 * Applies per-layer culling distances to this camera and to every MapIntroCamera in the scene,
 * then per-layer shadow culling distances to the main directional light.
 */
using System.Linq;
using DRIVE.IntroOutro;
using UnityEngine;

public class LayerCulling : MonoBehaviour
{
    public float[] layerDistances;
    public float[] shadowDistances;
    public Light mainDirectionalLight;

    void Start()
    {
        GetComponent<Camera>().layerCullDistances = layerDistances;
        // Passing true includes inactive objects, so intro cameras that are not yet shown also get
        // the distances.
        var mapIntroCameras = FindObjectsOfType<MapIntroCamera>(true).ToList();    
        foreach (var cameraObject in mapIntroCameras)
        {
            cameraObject.GetComponent<Camera>().layerCullDistances = layerDistances;
        }     

        if(!mainDirectionalLight)
        {
            Debug.LogError("Attach main directional light for correct shadow culling!!!");
            return;
        }

        mainDirectionalLight.layerShadowCullDistances = shadowDistances;
    }
}
