/*
 * Each physics step, pushes the object along world +z through whichever of a Rigidbody and an
 * ArticulationBody it has.
 */
using UnityEngine;

public class TurboBall : MonoBehaviour
{
    Rigidbody rb;
    ArticulationBody ab;
    private void Awake() {
        rb = GetComponent<Rigidbody>();
        ab = GetComponent<ArticulationBody>();
    }

    void FixedUpdate() {
        if (rb != null) {
            // This is a continuous force, so a heavier body accelerates less.
            rb.AddForce(Vector3.forward * 5);
        }
        if (ab != null) {
            ab.AddForce(Vector3.forward * 5);
        }
    }

}
