/*
 * Deactivates its own GameObject as soon as any collision begins.
 */
using UnityEngine;

public class CollisionsTests : MonoBehaviour {
    private void OnCollisionEnter(Collision other) {
        gameObject.SetActive(false);
    }
}
