/*
 * While tex is assigned, sends the stamp texture, hue, rotation, scale and offset to this object's
 * renderer through a property block every frame, so objects sharing a material keep their own
 * stamp settings.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SetParameters : MonoBehaviour
{
    MaterialPropertyBlock material;
    Renderer myRenderer;
    public Texture2D tex;
    [Range(0, 1)]
    public float hue, rotate;
    [Range(1,5)]
    public float scale = 1;
    public Vector2 offset;
    private void Start()
    {
        myRenderer = GetComponent<Renderer>();
        material = new MaterialPropertyBlock();
    }
    private void Update()
    {
           // With no texture nothing is written, and any block applied earlier stays on the
           // renderer.
           if (tex != null)
        {
            material.SetTexture("_Stamps", tex);
            material.SetFloat("_StampHue", hue);
            material.SetFloat("_StampRotate", rotate);
            material.SetFloat("_ScaleStamp", scale); 
            material.SetVector("_StampOffset", offset);
            myRenderer.SetPropertyBlock(material);
        }
        else
        {
            return;
        }
        
    }

   
}
