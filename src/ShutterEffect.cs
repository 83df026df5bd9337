/*
 * Each time the object is enabled, shows a full white flash with a sound, fades it out and then
 * deactivates the object, so the next enable replays it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ShutterEffect : MonoBehaviour
{
    [SerializeField] private Image flash;
    [SerializeField] private AudioSource audioSource;

    private void OnEnable() {
        StartCoroutine(Shutter());
    }

    private IEnumerator Shutter() {
        // Waiting one frame delays the flash until after the frame in which the object was
        // enabled.
        yield return null;
        Color flashColor = Color.white;
        flash.color = flashColor;
        flash.enabled = true;
        audioSource.Play();
        float flashAlpha = 1;
        while (flashAlpha > 0) {
            flashColor.a = flashAlpha;
            flash.color = flashColor;
            // Alpha drops by 0.5 per real second, a 2 s fade that also runs while timeScale is 0.
            flashAlpha -= Time.unscaledDeltaTime * 0.5f;
            yield return null;
        }
        flash.enabled = false;
        gameObject.SetActive(false);
    }
}
