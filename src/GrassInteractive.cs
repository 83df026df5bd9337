using UnityEngine;

[ExecuteInEditMode]
public class GrassInteractive : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // World position of this object, which grass shaders can read to react to it.
        Shader.SetGlobalVector("_PositionMoving", this.transform.position);
    }
}
