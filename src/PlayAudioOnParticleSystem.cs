/*
 * Keeps this object's AudioSource playing for as long as its ParticleSystem is alive, and stops it
 * otherwise.
 */
using UnityEngine;

public class PlayAudioOnParticleSystem : MonoBehaviour
{
    private ParticleSystem particleSystem;
    private AudioSource audioSource;

    void Start()
    {
        particleSystem = GetComponent<ParticleSystem>();
        audioSource = GetComponent<AudioSource>();
    }

    void Update()
    {
        // IsAlive stays true while particles remain after emission stops, so the sound can outlast
        // the emitter.
        if (particleSystem.IsAlive())
        {
            // Checking isPlaying first avoids restarting the clip every frame.
            if (!audioSource.isPlaying)
            {
                audioSource.Play();
            }
        }
        else
        {
            if (audioSource.isPlaying)
            {
                audioSource.Stop();
            }
        }
    }
}
