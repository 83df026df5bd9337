/*
 * Shows the glyph for one Rewired action in one axis direction on a Button. When invokeActions is
 * on, it clicks that Button whenever player 0 presses the action. Initialization waits for Rewired
 * through a coroutine when needed; while enabled, the button redraws on InputGlyphs.RebuildGlyphs;
 * and SetTarget switches action and direction at runtime. Drawing picks the sprite for axisRange,
 * widens the image to match the sprite's aspect ratio, and falls back to a key cap showing the
 * glyph ID when no sprite exists. When isVisible is false, both the image and the key cap are
 * hidden and the object is scaled to zero.
 */
using System.Collections;
using DRIVE.UI.Navigation.Glyphs.Core;
using DRIVE.UI.Navigation.Glyphs.Core.Enums;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace DRIVE.UI.Navigation
{
    [RequireComponent(typeof(Button))]
    public class GamepadButton : MonoBehaviour
    {
        public AxisRange AxisRange => axisRange;
        public Button Button => button;
        public Image GlyphImage => glyphImage;
        
        [Header("References")]
        [SerializeField]
        private Button button;
        /// <summary>
        /// Keeps values that were serialized under the field's earlier name, gamepadButtonImage.
        /// </summary>
        [FormerlySerializedAs("gamepadButtonImage")]
        [Space]
        [SerializeField]
        private Image glyphImage;
        [SerializeField]
        protected GameObject unknownKeyCapParent;
        [SerializeField]
        protected TMPro.TMP_Text unknownKeyCapText;
        /// <summary>
        /// When false, the glyph sprite is still assigned but nothing is shown; see SetGlyph.
        /// </summary>
        [SerializeField]
        private bool isVisible = true;

        [Header("Initial Glyph Values")]
        [SerializeField]
        public string inputActionName;
        [SerializeField]
        [Tooltip("The direction of input to represent. In most cases should be positive unless it represents a dual-axis input (i.e move left instead move right)")]
        protected AxisRange axisRange;

        /// <summary>
        /// Set by InitializeValues and SetTarget; only InitializeValues reads it, to skip a second
        /// lookup.
        /// </summary>
        private bool hasSetValues;

        [SerializeField]
        public bool invokeActions = true;

        /// <summary>
        /// Rewritten from inputActionName on every UpdateGlyph, so inputActionName is the value
        /// that lasts.
        /// </summary>
        protected int actionId;

        public bool usingGameplayActions;
        public bool usingPhotoModeActions;

        private void Awake()
        {
            if (!ReInput.isReady)
            {
                StartCoroutine(InitializeWhenReady());
                return;
            }

            InitializeValues();
        }

        private void OnEnable()
        {
            if (ReInput.isReady)
            {
                UpdateGlyph();
            }
            InputGlyphs.RebuildGlyphs += InputGlyphsOnRebuildGlyphs;
        }

        private void OnDisable()
        {
            InputGlyphs.RebuildGlyphs -= InputGlyphsOnRebuildGlyphs;
        }

        protected virtual void Update()
        {
            if (invokeActions)
            {
                // Matches by action name on every check, so it follows inputActionName after
                // SetTarget renames it.
                if (ReInput.players.GetPlayer(0).GetButtonDown(inputActionName))
                {
                    button.onClick.Invoke();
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

        private IEnumerator SetTargetWhenReady(string newActionName, AxisRange newAxisRange)
        {
            while (!ReInput.isReady)
            {
                yield return null;
            }

            SetTarget(ReInput.mapping.GetActionId(newActionName), newAxisRange);
        }

        private void InitializeValues(bool forced = false)
        {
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
            // The id is always looked up again from the name here; SetTarget keeps
            // inputActionName in step with the id it is given.
            actionId = ReInput.mapping.GetActionId(inputActionName);

            Glyph glyph = InputGlyphs.GetCurrentGlyph(actionId, axisRange);
            SetGlyph(glyph);
        }

        public void UpdateGlyph(Controller controller)
        {
            // Same as UpdateGlyph, but asks for the glyph of the given controller instead of the
            // current one.
            actionId = ReInput.mapping.GetActionId(inputActionName);

            Glyph glyph = InputGlyphs.GetGlyph(controller, actionId, axisRange);
            SetGlyph(glyph);
        }

        public void SetTarget(string newActionName, AxisRange newAxisRange)
        {
            if (ReInput.isReady)
            {
                // Cancels a pending wait so it cannot apply an older action later.
                StopAllCoroutines();
                SetTarget(ReInput.mapping.GetActionId(newActionName), newAxisRange);
                return;
            }

            StopAllCoroutines();
            StartCoroutine(SetTargetWhenReady(newActionName, newAxisRange));
        }

        public void SetTarget(int newActionID, AxisRange newAxisRange)
        {
            actionId = newActionID;
            InputAction newAction = ReInput.mapping.GetAction(newActionID);
            // If no action has this id, inputActionName keeps its old value, and the next
            // UpdateGlyph resolves the id from that old name again.
            if (newAction != null)
            {
                inputActionName = newAction.name;
            }
            axisRange = newAxisRange;
            hasSetValues = true;

            UpdateGlyph();
        }

        private void SetGlyph(Glyph glyph)
        {
            if (glyphImage == null)
            {
                return;
            }

            // Full uses the base sprite; Positive or Negative uses a direction-specific sprite
            // when the glyph has one.
            Sprite sprite = glyph.GetSprite(axisRange);

            glyphImage.sprite = sprite;

            if (sprite == null)
            {
                glyphImage.gameObject.SetActive(false);

                // The key cap is shown only when visible; the image is turned off either way.
                unknownKeyCapParent.SetActive(isVisible);
                unknownKeyCapText.text = glyph.ID;
            }
            else
            {
                glyphImage.gameObject.SetActive(isVisible);

                unknownKeyCapParent.SetActive(false);

                // The width follows the height times the sprite's aspect ratio. A 128 by 64 sprite
                // gives 2, so a height of 40 yields a width of 80; the height is never changed.
                var aspectRatio = glyphImage.sprite.rect.width / glyphImage.sprite.rect.height;
                var sizeDelta = glyphImage.rectTransform.sizeDelta;
                sizeDelta.x = sizeDelta.y * aspectRatio;
                glyphImage.rectTransform.sizeDelta = sizeDelta;
            }

            // When isVisible is false, scale zero hides the whole object, children included.
            transform.localScale= isVisible ? Vector3.one : Vector3.zero;
        }
    }
}
