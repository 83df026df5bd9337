/*
 * Shows one team logo in the team chooser and animates its scale to match the selection status. A
 * click raises TeamChooseEvent carrying this element, so the receiver can read TeamDefinition and
 * Status back from it. UpdateElement may run many times; each call rebinds the click listener.
 */
using DG.Tweening;
using DRIVE.UI.Elements;
using DRIVE.UI.Windows.Career;
using DRIVE.UI.Windows.Career.Definitions;
using DRIVE.Metagame;
using DRIVE.Metagame.Core;
using UnityEngine;
using UnityEngine.UI;

namespace DRIVE.UI.Windows.Team
{
    public class TeamSelectorElement : MonoBehaviour
    {
        [SerializeField] private Image teamLogo;
        [SerializeField] private Button button;
        [SerializeField] private GameObject selectedContent;
        [SerializeField] private GameObject lockedContent;

        public TeamDefinition TeamDefinition => currentTeamDefinition;
        /// <summary>
        /// This can differ from the status passed to UpdateElement, because a locked team always
        /// reports Locked.
        /// </summary>
        public GarageWindow.CarSelectorStatus Status => selectorStatus;

        private TeamDefinition currentTeamDefinition;
        private RectTransform parentRectTransform;
        private GarageWindow.CarSelectorStatus selectorStatus;

        [InstaBind] private Controller controller;

        private void Awake()
        {
            Insta.Init(this);
            // Cached once so layout rebuilds during the scale tween need no lookup; the parent
            // must have a RectTransform.
            parentRectTransform = transform.parent.GetComponent<RectTransform>();
        }

        public void UpdateElement(TeamDefinition definition, GarageWindow.CarSelectorStatus status)
        {
            currentTeamDefinition = definition;
            selectorStatus = status;
            teamLogo.sprite = currentTeamDefinition.teamLogo;

            switch (status)
            {
                case GarageWindow.CarSelectorStatus.NotSelected:
                    transform.DOScale(new Vector3(1f, 1f, 1f), 0.25f)
                        .SetEase(Ease.InOutQuint);
                    break;
                // Only Selected grows to 1.2 over 0.25 s. It rebuilds the parent layout on every
                // tween update so the siblings reflow as it grows; the other statuses return to 1
                // without rebuilding.
                case GarageWindow.CarSelectorStatus.Selected:
                    transform.DOScale(new Vector3(1.2f, 1.2f, 1.2f), 0.25f)
                        .SetEase(Ease.InOutQuint)
                        .OnUpdate(UpdateParentLayoutGroup);
                    break;
                case GarageWindow.CarSelectorStatus.Locked:
                    transform.DOScale(new Vector3(1f, 1f, 1f), 0.25f)
                        .SetEase(Ease.InOutQuint);
                    break;
            }

            selectedContent.SetActive(status == GarageWindow.CarSelectorStatus.Selected);
            lockedContent.SetActive(definition.status == TeamDefinition.TeamStatus.Locked);
            // The team's own Locked status overrides the passed status, even Selected, after the
            // scale and the selected content have already followed the passed value.
            if (currentTeamDefinition.status == TeamDefinition.TeamStatus.Locked)
            {
                selectorStatus = GarageWindow.CarSelectorStatus.Locked;
            }

            // Clearing listeners first keeps repeated updates from stacking click handlers.
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(() => { controller.RaiseEvent(new TeamChooseWindow.TeamChooseEvent(this)); });
        }

        private void UpdateParentLayoutGroup()
        {
            LayoutRebuilder.ForceRebuildLayoutImmediate(parentRectTransform);
        }
    }
}
