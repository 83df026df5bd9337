/*
 * Holds references to a car part's mesh filter, renderer, collider, rigidbody and particle effect;
 * Assign swaps only the displayed shared mesh.
 */
using UnityEngine;

namespace DRIVE.Rally.Car
{
    public class CarPartController : MonoBehaviour
    {
        public MeshFilter meshFilter;
        public MeshRenderer meshRenderer;
        
        public MeshCollider meshCollider;
        public Rigidbody rb;

        public ParticleSystem vfx;

        public void Assign(Mesh mesh)
        {
            meshFilter.sharedMesh = mesh;
        }
    }
    
    
}
