/*
 * Gives a physics prop pooled impact sounds and wakes it on its first strong hit. That hit borrows
 * an SfxSource from SfxManager, enables gravity, optionally adds a penalty through
 * CheckpointsManager and starts CheckIfSleeping; later hits only play a sound. Once the body
 * settles, CheckIfSleeping clears the state and returns the source to the pool, so the next strong
 * hit starts the cycle again.
 */
using System.Collections;
using DRIVE.Checkpoints;
using DRIVE.Utils;
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class RigidbodyObject : MonoBehaviour {
    public SfxType sfxType;
    public Rigidbody rb;
    public float threshold = 0.5f;
    private bool initialized;

    private SfxSource sfxSource;

    private float lastCollision;

    [SerializeField] private float additionalPenalty;

    private void Start() {
        rb.solverIterations = 5;
        rb.Sleep();
    }

    public virtual void OnCollisionEnter(Collision other) {
        // Hits within threshold seconds of the last sounded hit are ignored.
        if (Time.time - lastCollision < threshold) return;
        if (other.relativeVelocity.sqrMagnitude < 1) return;

        if (initialized == false) {
            sfxSource = SfxManager.Instance.GetSfxSource();
            sfxSource.Init(transform);
            initialized = true;
            rb.useGravity = true;

            if (additionalPenalty > 0) {
                MonoBehaviourSingleton<CheckpointsManager>.Get.AddTestPenalty(additionalPenalty);
            }

            StartCoroutine(CheckIfSleeping());
        }

        if (sfxSource == false) return;

        // Volume grows with squared speed: a 5 m/s relative hit gives 25 / 100 = 0.25, and 10 m/s
        // or more gives 1.
        float vol = Mathf.Lerp(0, 1, other.relativeVelocity.sqrMagnitude / 100f);
        sfxSource.PlayOneSound(sfxType, vol);
        lastCollision = Time.time;
    }

    /// <summary>
    /// Activates the prop without a sound source, so hits play nothing until CheckIfSleeping resets
    /// it.
    /// </summary>
    public void ForceInit() {
        if (initialized) return;
        initialized = true;
        rb.useGravity = true;
        StartCoroutine(CheckIfSleeping());
    }

    public IEnumerator CheckIfSleeping() {
        while (!rb.IsSleeping()) {
            yield return null;
        }

        while (Time.time - lastCollision < threshold && (rb.velocity.sqrMagnitude > 0.1f && rb.angularVelocity.sqrMagnitude > 0.1f)) {
            yield return null;
        }

        initialized = false;
        lastCollision = 0;
        if (sfxSource != null) {
            sfxSource.Detach();
            sfxSource = null;
        }

        StopAllCoroutines();
    }
}
