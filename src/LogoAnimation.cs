/*
 * Plays a repeating glitch effect on a logo. After a random pause of 1.5 to 5 real-time seconds,
 * it hides the main logo and flashes 6 to 11 alternate logos in random order, each with a small
 * random offset, scale and tilt. Meanwhile it pushes a VHS volume effect's weight to a random
 * level. It then restores the main logo, clears the effect weight and restarts itself.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.Rendering;
using VolFx;

public class LogoAnimation : MonoBehaviour
{
    public GameObject mainLogo;
    public RectTransform[] otherLogos;

    private List<int> animationOrder;
    [SerializeField] private Volume globalVolume;
    [SerializeField] private VhsVol vhsFx;

    void OnEnable()
    {
        StartCoroutine(AnimateLogo());
    }

    private IEnumerator AnimateLogo()
    {
        yield return new WaitForSecondsRealtime(Random.Range(1.5f, 5f));

        int index = 0;
        int animationLength = Random.Range(6, 12);
        int lastLogo = 0;

        // Takes the VHS effect from the volume profile when a volume is assigned, otherwise keeps
        // the serialized one; every weight change is skipped if neither exists.
        if (globalVolume)
            globalVolume.profile.TryGet(out vhsFx);

        if (vhsFx)
            vhsFx._weight.Override(0f);

        mainLogo.SetActive(false);

        while (index < animationLength)
        {
            int randomLogo = RandomLogo(lastLogo);

            otherLogos[randomLogo].anchoredPosition = new Vector2(Random.Range(-0.1f, 0.1f), Random.Range(-0.1f, 0.1f));

            otherLogos[randomLogo].localScale = new Vector3(Random.Range(0.98f, 1.2f), Random.Range(0.95f, 1.05f), 1f);
            otherLogos[randomLogo].localRotation = Quaternion.Euler(0f, 0f, Random.Range(-7f, 7f));

            otherLogos[randomLogo].gameObject.SetActive(true);
            
            // Hides the previous logo only after the new one is shown, so a logo is always visible
            // during the flicker.
            if (index > 0 && lastLogo != randomLogo)
                otherLogos[lastLogo].gameObject.SetActive(false);
            
            if (vhsFx)
                vhsFx._weight.Override(Random.Range(0.1f, 0.4f));

            lastLogo = randomLogo;
            
            index++;

            yield return new WaitForSecondsRealtime(Random.Range(0.03f, 0.045f));
        }

        if (vhsFx)
            vhsFx._weight.Override(0f);

        otherLogos[lastLogo].gameObject.SetActive(false);
        mainLogo.SetActive(true);

        StartCoroutine(AnimateLogo());
    }

    private int RandomLogo(int lastLogo)
    {
        int index = Random.Range(0, otherLogos.Length);

        // With a single logo the loop is skipped and index 0 comes back even though it equals
        // lastLogo.
        while (index == lastLogo && otherLogos.Length > 1)
        {
            index = Random.Range(0, otherLogos.Length);
        }

        return index;
    }
}
