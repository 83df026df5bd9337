/*
 * Represents one race class tab in the logbook. Clicking it raises a ChooseRaceClassEvent through
 * the bound controller, and Init or PlaySelectedAnimation tweens it between a selected state and
 * an unselected state, each with its own Y scale and Y position.
 */
using DG.Tweening;
using DRIVE.Metagame.Core;
using DRIVE.UI.Windows.Career.Definitions;
using DRIVE.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace DRIVE.UI.Windows.Career.Logbook
{
    public class PageClassSelector : MonoBehaviour
    {
        [SerializeField]
        private Canvas canvas;

        [HideInInspector]
        public RaceClassDefinition raceClassDefinition;

        [SerializeField]
        private Button button;

        [SerializeField]
        private float hidePositionY;

        [SerializeField]
        private float showPositionY;

        [InstaBind]
        private Controller controller;

        public float originalScaleY = 80f;
        public float targetScaleY = 100f;
        public float animationDuration = 0.5f;
        public Ease easeType = Ease.OutBack;

        private bool isSelected;

        private void Awake()
        {
            Insta.Init(this);
            // The event carries this selector, and raceClassDefinition can be read from it.
            button.onClick.AddListener(() => controller.RaiseEvent(new CareerRacesWindow.ChooseRaceClassEvent(this)));
        }

        public void Init(RaceClassDefinition raceClass, TeamDefinition team, bool selected)
        {
            raceClassDefinition = raceClass;
            canvas.worldCamera  = CarPreviewRenderManager.Get.CanvasCamera;

            PlaySelectedAnimation(selected);
        }

        public void PlaySelectedAnimation(bool selected)
        {
            isSelected = selected;

            if (isSelected)
            {
                // Snapping to the opposite position first makes every call play the full slide,
                // even when the tab is already in the requested state. Selecting grows the Y scale
                // to targetScaleY, 100 by default, and moves to showPositionY.
                transform.localPosition = new Vector3(transform.localPosition.x, hidePositionY, transform.localPosition.z);
                
                transform.DOScaleY(targetScaleY, animationDuration).SetEase(easeType);
                transform.DOLocalMoveY(showPositionY, animationDuration).SetEase(easeType);
            }
            else
            {
                transform.localPosition = new Vector3(transform.localPosition.x, showPositionY, transform.localPosition.z);
                
                // Deselecting is the reverse: it starts at showPositionY, shrinks to
                // originalScaleY, 80 by default, and slides to hidePositionY.
                transform.DOScaleY(originalScaleY, animationDuration).SetEase(easeType);
                transform.DOLocalMoveY(hidePositionY, animationDuration).SetEase(easeType);
            }
        }
    }
}
