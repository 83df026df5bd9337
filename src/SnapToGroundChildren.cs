/*
 * Moves each direct child onto the first groundMask hit below a point ten units above it; children
 * with no hit keep their position.
 */
using UnityEngine;

public class SnapToGroundChildren : MonoBehaviour
{
    public LayerMask groundMask;

    public void SnapChildren()
    {
        foreach (var item in transform)
        {
            Transform child = item as Transform;

            if (Physics.Raycast(child.position + Vector3.up * 10, Vector3.down, out RaycastHit hit, Mathf.Infinity, groundMask))
            {
                child.position = hit.point;
            }
        }
    }
}
