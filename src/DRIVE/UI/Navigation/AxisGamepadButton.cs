/*
 * Shows the positive and negative bindings of one Rewired action as two glyph images. When
 * invokeActions is on, it also clicks its Button whenever player 0 presses that action. The action
 * id is resolved from inputActionName once Rewired is ready, either in Awake or in a coroutine
 * that waits frame by frame, and SetTarget can replace it later. Each refresh asks InputGlyphs for
 * the glyph of both axis directions and falls back to a text key cap showing the glyph ID when no
 * sprite exists. While enabled, the component listens to InputGlyphs.RebuildGlyphs so it redraws
 * when glyphs change.
 */
using System.Collections;
using DRIVE.UI.Navigation.Glyphs.Core;
using Rewired;
using UnityEngine;
using UnityEngine.UI;

namespace DRIVE.UI.Navigation
{
    [RequireComponent(typeof(Button))]
    public class AxisGamepadButton : MonoBehaviour
    {
        [Header("References")]
        [SerializeField]
        private Button button;
        [Header("Positive")]
        [SerializeField]
        private Image positiveGlyphImage;
        [SerializeField]
        protected GameObject positiveUnknownKeyParent;
        [SerializeField]
        protected TMPro.TMP_Text positiveUnknownKeyCapText;
        [Header("Negative")]
        [SerializeField]
        private Image negativeGlyphImage;
        [SerializeField]
        protected GameObject negativeUnknownKeyParent;
        [SerializeField]
        protected TMPro.TMP_Text negativeUnknownKeyCapText;

        [Header("Initial Glyph Values")]
        [SerializeField]
        public string inputActionName;
        [SerializeField]
        public bool invokeActions = true;
        /// <summary>
        /// Becomes true once actionId has been resolved or set by SetTarget; until then Update
        /// matches presses by action name.
        /// </summary>
        private bool hasSetValues;

        protected int actionId;

        public bool usingGameplayActions;
        public bool usingPhotoModeActions;

        private void Awake()
        {
            if (!ReInput.isReady)
            {
                // Rewired is not initialised yet, so resolving the id and drawing the first glyph
                // wait in a coroutine instead of running now.
                StartCoroutine(InitializeWhenReady());
                return;
            }

            InitializeValues();
        }

        private void OnEnable()
        {
            // Before Rewired is ready there is nothing to look up; InitializeWhenReady draws the
            // glyph once it is.
            if (ReInput.isReady)
            {
                UpdateGlyph();
            }
            // Paired with the removal in OnDisable, so a disabled button is not redrawn by the
            // event.
            InputGlyphs.RebuildGlyphs += InputGlyphsOnRebuildGlyphs;
        }

        private void OnDisable()
        {
            InputGlyphs.RebuildGlyphs -= InputGlyphsOnRebuildGlyphs;
        }

        protected void Update()
        {
            if (invokeActions)
            {
                Player player = ReInput.players.GetPlayer(0);
                // Uses the cached id once resolved and the name otherwise, so presses work even
                // before initialization has finished.
                if (hasSetValues ? player.GetButtonDown(actionId) : player.GetButtonDown(inputActionName))
                {
                    button.onClick.Invoke();
                    // Besides the click, a pointer-down with a fresh event for the current
                    // EventSystem is sent to the Button, so the Selectable enters its pointer-down
                    // state as on a real press.
                    button.OnPointerDown(new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current));
                }
            }
        }

        private IEnumerator InitializeWhenReady()
        {
            while (!ReInput.isReady)
            {
                yield return null;
            }

            InitializeValues();
            UpdateGlyph();
        }

        private IEnumerator SetTargetWhenReady(string newActionName)
        {
            while (!ReInput.isReady)
            {
                yield return null;
            }

            SetTarget(ReInput.mapping.GetActionId(newActionName));
        }

        private void InitializeValues(bool forced = false)
        {
            // Without forced, a second call keeps an id already set, including one set by
            // SetTarget.
            if (forced == false && hasSetValues)
            {
                return;
            }

            actionId = ReInput.mapping.GetActionId(inputActionName);

            hasSetValues = true;
        }

        private void InputGlyphsOnRebuildGlyphs()
        {
            UpdateGlyph();
        }

        [ContextMenu("Update Glyph")]
        public void UpdateGlyph()
        {

            //This check is to make sure actionId will be correct, even without the coroutine
            if (actionId < 0)
            {
                actionId = ReInput.mapping.GetActionId(inputActionName);
            }

            // Both directions are fetched for the same action; Glyph.GetSprite returns the base
            // sprite for a direction that has no sprite of its own.
            var positiveGlyph = InputGlyphs.GetCurrentGlyph(actionId, AxisRange.Positive);
            var negativeGlyph = InputGlyphs.GetCurrentGlyph(actionId, AxisRange.Negative);

            SetGlyph(positiveGlyph, negativeGlyph);
        }


        public void SetTarget(string newActionName)
        {
            if (ReInput.isReady)
            {
                // Stops any pending InitializeWhenReady or SetTargetWhenReady, so an older wait
                // cannot overwrite this target when Rewired becomes ready.
                StopAllCoroutines();
                SetTarget(ReInput.mapping.GetActionId(newActionName));
                return;
            }

            StopAllCoroutines();
            StartCoroutine(SetTargetWhenReady(newActionName));
        }

        public void SetTarget(int newActionID)
        {
            actionId = newActionID;
            // Marks the id as final, so Update uses it and InitializeValues without forced leaves
            // it alone; inputActionName is not changed here.
            hasSetValues = true;

            UpdateGlyph();
        }

        private void SetGlyph(Glyph positiveGlyph, Glyph negativeGlyph)
        {
            SetPositive(positiveGlyph);
            SetNegative(negativeGlyph);

            // The scale is reset to one on every glyph update.
            transform.localScale= Vector3.one;
        }

        private void SetPositive(Glyph glyph)
        {
            // Without a positive image this whole side is skipped, so its key cap objects are left
            // as they are.
            if (positiveGlyphImage == null)
            {
                return;
            }

            Sprite sprite = glyph.GetSprite(AxisRange.Positive);

            positiveGlyphImage.sprite = sprite;

            // There is no sprite for this direction, so the image is hidden and the key cap shows
            // the glyph's ID text instead.
            if (sprite == null)
            {
                positiveGlyphImage.gameObject.SetActive(false);

                positiveUnknownKeyParent.SetActive(true);
                positiveUnknownKeyCapText.text = glyph.ID;

                return;
            }

            positiveGlyphImage.gameObject.SetActive(true);
            positiveUnknownKeyParent.SetActive(false);
        }

        private void SetNegative(Glyph glyph)
        {
            // Works like SetPositive, but uses the negative image, key cap and direction.
            if (negativeGlyphImage == null)
            {
                return;
            }

            Sprite sprite = glyph.GetSprite(AxisRange.Negative);

            negativeGlyphImage.sprite = sprite;

            if (sprite == null)
            {
                negativeGlyphImage.gameObject.SetActive(false);

                negativeUnknownKeyParent.SetActive(true);
                negativeUnknownKeyCapText.text = glyph.ID;

                return;
            }

            negativeGlyphImage.gameObject.SetActive(true);
            negativeUnknownKeyParent.SetActive(false);
        }
    }
}
