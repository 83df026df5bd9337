/*
 * Sets one vertex color on every mesh found on this object and its children by giving each mesh a
 * Color32 array filled with color.
 */
using UnityEngine;

public class MeshVertexColor : MonoBehaviour
{

    public Color color;

    public void ChangeColor()
    {


        foreach (MeshFilter meshFilter in transform.GetComponentsInChildren<MeshFilter>())
        {
            // Reading mesh gives this filter its own copy, so a shared mesh asset stays unchanged.
            Mesh mesh = meshFilter.mesh;
            if (mesh != null)
            {

                int vertexCount = mesh.vertexCount;
                Color32[] colors32 = new Color32[vertexCount];

                for (int i = 0; i < vertexCount; i++)
                {
                    colors32[i] = color;
                }

                mesh.colors32 = colors32;

            }
        }


    }

}
