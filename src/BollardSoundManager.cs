/*
 * Publishes the last-awakened instance as a static and hands out random clips from bollardSounds.
 */
using UnityEngine;

public class BollardSoundManager : MonoBehaviour
{
    public static BollardSoundManager Instance;
    public AudioClip[] bollardSounds;

    private void Awake()
    {
        Instance = this;
    }

    public AudioClip GetBollardSound()
    {
        // The int overload of Random.Range excludes the upper bound, so every index is valid. An
        // empty array throws here.
        return bollardSounds[Random.Range(0, bollardSounds.Length)];
    }
}
