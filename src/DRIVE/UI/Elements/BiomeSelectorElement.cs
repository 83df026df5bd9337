/*
 * Shows one biome option with a clickable button. UpdateElement stores the config, sets its logo,
 * picks the selected and locked overlays and a 0.25 s scale tween from the given status, then
 * rewires the button so a click raises QuickRaceWindow.SelectBiomeEvent with that config. While
 * the selected tween grows the element to 1.2, the parent layout is rebuilt on each tween update
 * so neighbouring elements are repositioned.
 */
using DG.Tweening;
using DRIVE.Metagame.Core;
using DRIVE.Metagame.Events;
using DRIVE.Managers;
using DRIVE.UI.Windows;
using UnityEngine;
using UnityEngine.UI;

namespace DRIVE.UI.Elements
{
    public class BiomeSelectorElement : MonoBehaviour
    {
        [SerializeField] private Image biomeIcon;
        [SerializeField] private Button button;

        [SerializeField] private GameObject selectedContent;
        [SerializeField] private GameObject lockedContent;

        private BiomesManager.BiomeConfig currentBiomeConfig;

        private RectTransform parentRectTransform;

        [InstaBind] private Controller controller;

        public BiomesManager.BiomeConfig BiomeConfig => currentBiomeConfig;

        private void Awake()
        {
            Insta.Init(this);
            // The parent's RectTransform is cached once here and is the target of every rebuild in
            // UpdateParentLayoutGroup.
            parentRectTransform = transform.parent.GetComponent<RectTransform>();
        }

        public void UpdateElement(BiomesManager.BiomeConfig biomeConfig, BiomesManager.StageStatus status)
        {
            currentBiomeConfig = biomeConfig;

            biomeIcon.sprite = currentBiomeConfig.biomeLogo;

            // Both overlays are cleared first, so each call sets them only from the new status and
            // none are left over from an earlier call.
            selectedContent.SetActive(false);
            lockedContent.SetActive(false);

            switch(status)
            {
                case BiomesManager.StageStatus.NotSelected:
                    transform.DOScale(new Vector3(1f, 1f, 1f), 0.25f).SetEase(Ease.InOutQuint);
                    break;

                case BiomesManager.StageStatus.Selected:
                    selectedContent.SetActive(true);
                    transform.DOScale(new Vector3(1.2f, 1.2f, 1.2f), 0.25f).OnUpdate(UpdateParentLayoutGroup).SetEase(Ease.InOutQuint);

                    // The passed status and the config's own status are checked separately. A
                    // locked biome that is currently selected shows both the selected and the
                    // locked overlays.
                    if(currentBiomeConfig.status == BiomesManager.StageStatus.Locked)
                    {
                        lockedContent.SetActive(true);
                    }
                    break;

                case BiomesManager.StageStatus.Locked:
                    // Shrinking back to 1 has no OnUpdate, so the parent layout is rebuilt only
                    // while growing.
                    transform.DOScale(new Vector3(1f, 1f, 1f), 0.25f).SetEase(Ease.InOutQuint);
                    lockedContent.SetActive(true);
                    break;
            }

            // Clearing listeners first stops repeated UpdateElement calls from stacking handlers.
            // The lambda reads the field, so a click sends whatever config the latest call stored.
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(() =>
            {
                controller.RaiseEvent(new QuickRaceWindow.SelectBiomeEvent(currentBiomeConfig));
            });
        }

        private void UpdateParentLayoutGroup()
        {
            LayoutRebuilder.ForceRebuildLayoutImmediate(parentRectTransform);
        }
    }
}
