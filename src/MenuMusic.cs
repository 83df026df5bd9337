/*
 * Holds the menu audio source; PlayMusic starts it only when it is not already playing.
 */
using UnityEngine;

public class MenuMusic : MonoBehaviour
{
    public AudioSource audioSource;

    public void PlayMusic() {
        if (!audioSource.isPlaying) {
            audioSource.Play();
        }
    }

}
