/*
 * Turns a Player collision above a speed threshold into an explosion. It stops the car, plays a
 * sound and pushes every rigidbody within radius. It then throws the car itself with double force,
 * lowers the copilot's mood and plays a reaction. Finally it swaps the intact objects for
 * particles.
 */
using UnityEngine;
using DRIVE.Copilot;

public class CollisionExplosion : MonoBehaviour
{
    [SerializeField] private float radius = 5;
    [SerializeField] private float force = 100000;

    [SerializeField] private GameObject objects;
    [SerializeField] private GameObject particles;

    private SfxSource sfxSource;

    [SerializeField] private AudioClip audioClip;


    void OnCollisionEnter(Collision other)
    {
        if (other.collider.CompareTag("Player"))
        {
            // sqrMagnitude above 50 means a relative speed of more than about 7.07 m/s.
            if (other.relativeVelocity.sqrMagnitude > 50)
            {
                // Velocity is zeroed first, so the car's motion afterwards comes from the
                // explosion force alone.
                other.rigidbody.velocity = Vector3.zero;
                Vector3 explosionPos = transform.position;
                sfxSource = SfxManager.Instance.GetSfxSource();
                sfxSource.Init(transform);
                sfxSource.PlayOneSound(audioClip, 1);
                // DetachSfx releases this sound source four seconds later.
                Invoke("DetachSfx", 4);
                Collider[] colliders = Physics.OverlapSphere(explosionPos, radius);

                foreach (var component in colliders)
                {
                    Rigidbody rb = component.GetComponent<Rigidbody>();
                    RigidbodyObject av = component.GetComponent<RigidbodyObject>();
                    // The car is skipped here; it is pushed separately below with twice the force.
                    if (rb != null && rb != other.rigidbody)
                    {
                        // Dividing by Time.timeScale enlarges the push during slow motion: at
                        // timeScale 0.5 the force doubles.
                        rb.AddExplosionForce(force / Time.timeScale, explosionPos, radius, 3f);
                    }
                    if (av != null)
                    {
                        av.ForceInit();
                    }
                }
                other.rigidbody.AddExplosionForce((force * 2) / Time.timeScale, explosionPos, radius, 3f);

                CopilotController copilotController = FindObjectOfType<CopilotController>();
                // With the default force of 100000 the mood change is -0.2 and the reaction
                // intensity is round(0.2 * 20) = 4. Larger forces clamp to the same values.
                float moodChange = -0.2f * Mathf.Clamp01(force / 100000);
                copilotController.UpdateMood(moodChange);

                int damage = Mathf.RoundToInt(-moodChange * 20);
                copilotController.PlayReaction(VoiceOverTypeEnum.StrongHit, Mathf.RoundToInt(-moodChange * 20), CopilotMoodEnum.Negative);

                objects.SetActive(false);
                particles.SetActive(true);
            }
        }
    }

    void DetachSfx()
    {
        sfxSource.Detach();
    }
}
