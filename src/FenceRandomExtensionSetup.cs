/*
 * Data-only asset from the Splines create menu holding a ground mask, fence prefabs, a snap flag
 * and spacing.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Fence Random Spline Setup", menuName = "Splines/Fence Random Spline Setup", order = 2)]
public class FenceRandomExtensionSetup : ScriptableObject
{
    public LayerMask groundMask;
    public GameObject[] fencePrefabs;
    public bool snapToGround = true;
    public float spacing = 1;
}
