/*
 * Repeatedly makes matching renderers blink to another shader. Every repeatInterval seconds it
 * walks the hierarchy below this object. For each MeshRenderer on a transform named in
 * targetObjectNames, it starts one BlinkShader coroutine per material, which swaps to newShader
 * and back three times.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ShaderChanger : MonoBehaviour
{
    public Shader newShader;
    public List<string> targetObjectNames = new List<string> { "Mesh" }; 
    public float blinkDuration = 0.1f;
    public float repeatInterval = 0.5f;

    // Shader each material had before its first blink, shared by overlapping blinks.
    private readonly Dictionary<Material, Shader> originalShaders = new Dictionary<Material, Shader>();

    void Start()
    {
        InvokeRepeating("ChangeShader", 0f, repeatInterval);
    }

    void ChangeShader()
    {
        StartCoroutine(ChangeShaderCoroutine());
    }

    IEnumerator ChangeShaderCoroutine()
    {
        // Only descendants are searched; this object's own name is never checked.
        foreach (Transform child in transform)
        {
            SearchAndChangeShader(child);
        }
        // This wait only ends this coroutine; each blink runs in its own coroutine.
        yield return new WaitForSeconds(blinkDuration);
    }

    void SearchAndChangeShader(Transform parent)
    {
        if (targetObjectNames.Contains(parent.name) && parent.TryGetComponent(out MeshRenderer renderer))
        {
            foreach(var material in renderer.materials)
                StartCoroutine(BlinkShader(material));
        }

        foreach (Transform child in parent)
        {
            SearchAndChangeShader(child);
        }
    }

    IEnumerator BlinkShader(Material material)
    {
        if (!originalShaders.TryGetValue(material, out Shader originalShader))
        {
            originalShader = material.shader;
            originalShaders[material] = originalShader;
        }

        // One cycle lasts six blinkDuration waits: 0.6 s at the defaults, longer than the 0.5 s
        // repeat, so cycles overlap and rely on the cached original.
        for (int i = 0; i < 3; i++) // Blink 3 times
        {
            material.shader = newShader;
            yield return new WaitForSeconds(blinkDuration);
            material.shader = originalShader;
            yield return new WaitForSeconds(blinkDuration);
        }
    }
}
