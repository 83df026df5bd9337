/*
 * Breaks an obstacle when BreakeIt is called with the impact point. It hides the collider and
 * static mesh, optionally plays a speed-scaled sound, and throws the ragdoll pieces outward. It
 * then shows particles, adds any time penalty and returns slowdownFactor. Five seconds later
 * DisableParts releases the sound source, shrinks and spins the pieces away, and deactivates them
 * at normal scale. sfxSource is the state the two methods share.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DRIVE.Particles;
using DRIVE.Utils;
using DRIVE.Checkpoints;
using DRIVE.Rally.Managers;

public class BreakableObject : MonoBehaviour
{
    public SfxType sfxType = SfxType.None;

    [SerializeField] private Collider coll;
    [SerializeField] private GameObject staticVisuals;

    [SerializeField] private ParticleType particleType;
    [SerializeField] private Vector3 particleOffset;

    [SerializeField] private Rigidbody[] ragdoll;

    [SerializeField] private GameObject[] particles;

    [SerializeField] private float additionalPenalty;
    [SerializeField] private float slowdownFactor = 0.99f;
    [SerializeField] private bool speedFromCar;

    private SfxSource sfxSource;

    /// <summary>
    /// Returns slowdownFactor, 0.99 by default, to the caller.
    /// </summary>
    public float BreakeIt(Vector3 position)
    {
        coll.enabled = false;
        staticVisuals.SetActive(false);

        float speedMultiplier = 0;

        if (speedFromCar)
        {
            // With speedFromCar off, the multiplier stays 0. That value feeds both the sound
            // volume and the particle call below.
            speedMultiplier = GameplayManager.Get.CurrentCarController.CurrentSpeed * 0.1f;
        }

        if (sfxType != SfxType.None)
        {
            sfxSource = SfxManager.Instance.GetSfxSource();
            sfxSource.Init(transform);
            // Volume works out to CurrentSpeed * 0.01, clamped to 0..1. Speed 50 gives multiplier
            // 5 and volume 0.5; speed 100 or more gives full volume.
            float totalVolume = Mathf.Lerp(0, 1, speedMultiplier * 0.1f);
            sfxSource.PlayOneSound(sfxType, totalVolume);
        }

        foreach (var part in ragdoll)
        {
            part.gameObject.SetActive(true);
            part.AddExplosionForce(500f, position, 10.0f);
        }

        // A ParticleType, shown through ParticleManager, takes precedence. The local particles
        // array is only switched on when the type is None.
        if (particleType != ParticleType.None)
        {
            ParticleManager.Instance.ShowParticle(particleType, transform.TransformPoint(particleOffset), transform.rotation, speedMultiplier);
        }
        else
        {
            foreach (var part in particles)
            {
                part.SetActive(true);
            }
        }

        StartCoroutine("DisableParts");

        if (additionalPenalty > 0)
        {
            CheckpointsManager.Get.AddTestPenalty(additionalPenalty);
        }

        return slowdownFactor;
    }

    IEnumerator DisableParts()
    {
        // The ragdoll pieces fly freely for five seconds before cleanup starts.
        yield return new WaitForSeconds(5);

        if (sfxSource != null)
        {
            sfxSource.Detach();
            sfxSource = null;
        }

        foreach (var part in ragdoll)
        {
            // Colliders are switched off before shrinking, so the shrinking pieces stop touching
            // anything.
            part.GetComponent<Collider>().enabled = false;
        }
        float timer = 1;
        // timer falls by 5 per second, so the shrink-and-spin lasts about 0.2 s, turning the
        // pieces at 500 degrees per second.
        while (timer > 0)
        {
            timer -= Time.deltaTime * 5;
            if (timer < 0)
            {
                timer = 0;
            }

            foreach (var part in ragdoll)
            {
                part.transform.localScale = Vector3.one * timer;
                part.transform.Rotate(Vector3.up * Time.deltaTime * 500);
            }

            yield return null;
        }

        foreach (var part in ragdoll)
        {
            part.gameObject.SetActive(false);
            // Scale is restored after deactivation, so the pieces have full size if they are
            // enabled again.
            part.transform.localScale = Vector3.one;
        }
    }
}
