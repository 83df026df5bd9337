/*
 * Runs a looping logo glitch for a showcase, and PlayIt starts it once along with the rotator.
 * Each cycle waits 3 seconds and hides the main logo. For 6 to 11 quick steps it then shows a
 * randomly jittered alternate logo while pulsing the VHS post-effect weight, and it switches the
 * showcase car once, after the first step's wait. The cycle ends by clearing the effect, restoring
 * the main logo and starting the next cycle.
 */
using System.Collections;
using System.Collections.Generic;
using Showcase;
using UnityEngine;
using UnityEngine.Rendering;
using VolFx;

public class ShowcaseLogoAnimation : MonoBehaviour
{
    [SerializeField] private GameObject mainLogo;
    [SerializeField] private RectTransform[] otherLogos;
    private List<int> animationOrder;
    [SerializeField] private Volume globalVolume;
    [SerializeField] private VhsVol vhsFx;
    public ShowcaseCarSwitcher showcaseCarSwitcher;
    public ShowcaseRotator showcaseRotator;

    public void PlayIt()
    {
        if (played)
        {
            return;
        }

        StartCoroutine(AnimateLogo());
        showcaseRotator.LoopRotator();
        // played keeps a second call from starting an overlapping loop.
        played = true;
    }

    private bool played = false;
    private IEnumerator AnimateLogo()
    {
        yield return new WaitForSeconds(Random.Range(3f, 3f));
        int index = 0;
        // Int Random.Range excludes the upper bound, giving 6 to 11 steps; at 0.03 to 0.045 s per
        // step, the glitch lasts about 0.18 to 0.5 s.
        int animationLength = Random.Range(6, 12);
        int lastLogo = 0;
        if (globalVolume)
        {
            // When a volume is assigned, TryGet replaces the serialized vhsFx with the profile's
            // VhsVol component.
            globalVolume.profile.TryGet(out vhsFx);
        }
        if (vhsFx)
        {
            vhsFx._weight.Override(0);
        }
        mainLogo.SetActive(false);
        bool nextCarPlayed = false;
        while (index < animationLength)
        {
            // lastLogo starts at 0, so with two or more logos the first pick is never logo 0.
            int logoToPlay = RandomLogo(lastLogo);
            otherLogos[logoToPlay].anchoredPosition = new Vector2(Random.Range(-0.1f, 0.1f), Random.Range(-0.1f, 0.1f));
            otherLogos[logoToPlay].localScale = new Vector3(Random.Range(0.98f, 1.2f), Random.Range(0.95f, 1.05f), 1);
            otherLogos[logoToPlay].localRotation = Quaternion.Euler(0, 0, Random.Range(-7f, 7f));
            otherLogos[logoToPlay].gameObject.SetActive(true);
            // The previous logo is hidden only after the new one is shown. On the first step
            // nothing was shown before, and a repeat pick, possible only with one logo, stays
            // visible.
            if (index > 0 && lastLogo != logoToPlay)
            {
                otherLogos[lastLogo].gameObject.SetActive(false);
            }
            if (vhsFx)
            {
                vhsFx._weight.Override(Random.Range(0.1f, 0.4f));
            }
            lastLogo = logoToPlay;
            index++;
            yield return new WaitForSeconds(Random.Range(0.03f, 0.045f));

            if (!nextCarPlayed)
            {
                showcaseCarSwitcher.NextCar();
                nextCarPlayed = true;
            }

        }
        if (vhsFx)
        {
            vhsFx._weight.Override(0);
        }
        otherLogos[lastLogo].gameObject.SetActive(false);
        mainLogo.SetActive(true);
        // Each cycle starts a fresh coroutine instead of looping, so the animation keeps going as
        // long as the coroutine is allowed to run.
        StartCoroutine(AnimateLogo());
    }

    /// <summary>
    /// Never returns lastLogo, unless it is the only logo.
    /// </summary>
    private int RandomLogo(int lastLogo)
    {
        int randLogo = Random.Range(0, otherLogos.Length);
        while (randLogo == lastLogo && otherLogos.Length > 1)
        {
            randLogo = Random.Range(0, otherLogos.Length);
        }
        return randLogo;
    }
}
