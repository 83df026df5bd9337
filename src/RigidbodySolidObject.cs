/*
 * Keeps a kinematic prop fixed until a hit's speed times the hitter's mass exceeds breakForce. It
 * then makes the prop dynamic and pushes it with an impulse built from the excess before the base
 * sound handling runs.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class RigidbodySolidObject : RigidbodyObject {
    [SerializeField] private float breakForce = 1000;

    public override void OnCollisionEnter(Collision other) {
        if (rb.isKinematic) {
            // Example: a 100 kg body at 20 m/s gives 2000, which leaves 1000 over the default
            // limit and yields an impulse of 1000 × 0.05 = 50 along the first contact normal.
            float collisionMass = other.relativeVelocity.magnitude * other.rigidbody.mass;
            if (collisionMass > breakForce) {
                collisionMass -= breakForce;
                rb.isKinematic = false;
                rb.AddForceAtPosition(other.contacts[0].normal * collisionMass * 0.05f, other.contacts[0].point, ForceMode.Impulse);
            }
        }

        base.OnCollisionEnter(other);
    }
}
