/*
 * Each frame writes GradientRange into this renderer's property block as _LeafsGradientRange, so
 * renderers sharing one material can differ.
 */
using UnityEngine;

public class SetLeafsParams : MonoBehaviour
{
    MaterialPropertyBlock material;
    Renderer myRenderer;
    public Vector2 GradientRange;
    private void Start()
    {
        myRenderer = GetComponent<Renderer>();
        material = new MaterialPropertyBlock();
    }
    private void Update()
    {
        material.SetVector("_LeafsGradientRange", GradientRange);
        myRenderer.SetPropertyBlock(material);
    }

}
