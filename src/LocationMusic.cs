/*
 * On start, stops the audio source held by the scene's MenuMusic.
 */
using UnityEngine;

public class LocationMusic : MonoBehaviour
{
    private void Start() {
        FindObjectOfType<MenuMusic>().audioSource.Stop();
    }


}
