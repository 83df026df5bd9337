/*
 * Adds click effects to a Button on the same GameObject. Each click toggles the listed objects and
 * flashes each listed image up to full alpha and back to zero.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace DRIVE.UI.Elements
{
    public class ButtonClick : MonoBehaviour
    {
        [SerializeField] private GameObject[] activeOnClick;
        
        [SerializeField] private AudioClip playOnClick;

        [SerializeField] private Image[] fadeInOutOnClick;
        [SerializeField] private float fadeInOutDuration;
        [SerializeField] private Ease fadeInOutEase;

        private Button button;

        private void Awake()
        {
            // A Button is required on this GameObject. The listener is added once, so each click
            // runs the steps in this order.
            button = GetComponent<Button>();

            button.onClick.AddListener(() =>
            {
                ActivateOnClick();
                PlayOnClick();
                FadeInOutOnClick();
            });
        }

        private void ActivateOnClick()
        {
            foreach (var elem in activeOnClick)
            {
                // This toggles the object instead of setting it: an object that was active before
                // the click ends up inactive, and an inactive one ends up active.
                elem.SetActive(!elem.activeSelf);
            }
        }

        private void PlayOnClick()
        {
        }

        private void FadeInOutOnClick()
        {
            foreach (var elem in fadeInOutOnClick)
            {
                var s = DOTween.Sequence();

                // Each image gets its own sequence that fades to alpha 1 and then to 0, each over
                // fadeInOutDuration. For example, with 0.2 the whole flash takes 0.4 s.
                s.Append(elem.DOFade(1f, fadeInOutDuration));
                s.Append(elem.DOFade(0f, fadeInOutDuration));

                // The ease applies to the whole sequence, not to each fade separately.
                s.SetEase(fadeInOutEase);

                s.Play();
            }
        }
    }
}
