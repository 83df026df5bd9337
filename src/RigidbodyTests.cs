/*
 * Starts the body asleep and plays a bollard sound through an added AudioSource on collisions
 * spaced more than treshhold seconds apart.
 */
using UnityEngine;

public class RigidbodyTests : MonoBehaviour {
    public float treshhold = 0.5f;
    private float lastCollision;

    private Rigidbody rb;
    private AudioSource audioSource;

    private void Awake() {
        rb = GetComponent<Rigidbody>();
        rb.Sleep();
        // A high mass-normalized energy threshold of 10 lets the body fall asleep again quickly
        // after being disturbed.
        rb.sleepThreshold = 10;

        audioSource = gameObject.AddComponent<AudioSource>();
    }


    private void OnCollisionEnter(Collision other) {
        if (Time.time - lastCollision > treshhold) {
            audioSource.PlayOneShot(BollardSoundManager.Instance.GetBollardSound());
            lastCollision = Time.time;
        }
    }
}
