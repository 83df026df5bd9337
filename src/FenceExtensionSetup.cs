/*
 * Data-only asset, created from the Splines create menu, holding a ground layer mask, fence
 * prefabs, separate start and end prefabs, a snap flag and spacing.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Fence Spline Setup", menuName = "Splines/Fence Spline Setup", order = 1)]
public class FenceExtensionSetup : ScriptableObject
{
    public LayerMask groundMask;
    public GameObject[] fencePrefabs;
    public GameObject fenceStartPrefab;
    public GameObject fenceEndPrefab;
    public bool snapToGround = true;
    public float spacing = 1;
}
