/*
 * Deactivates its own GameObject when anything enters one of its triggers.
 */
using UnityEngine;

public class TriggersTests : MonoBehaviour {
    private void OnTriggerEnter(Collider other) {
        gameObject.SetActive(false);
    }
}
