/*
 * Each frame, turns this object to face the target's position; while no target is set, it logs an
 * error and skips the frame.
 */
using UnityEngine;

public class RotatingCamera : MonoBehaviour
{
    public Transform target;
    public float rotationSpeed = 5f;

    private void Update()
    {
        if (target == null)
        {
            Debug.LogError("Target not set for RotatingCamera script!");
            return;
        }

        // LookRotation uses world up as the up direction by default.
        var targetRotation = Quaternion.LookRotation(target.position - transform.position);
        transform.rotation = targetRotation;
    }
}
