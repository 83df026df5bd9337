/*
 * Drives one tile in a car picker. UpdateElement shows the car icon, resets all overlays and then
 * applies the given status. The button raises a car selection event for the tile's current preset.
 */
using DG.Tweening;
using DRIVE.CarSetups.Presets;
using DRIVE.Managers;
using DRIVE.Metagame.Core;
using static DRIVE.UI.Windows.GarageWindow;
using UnityEngine;
using UnityEngine.UI;

namespace DRIVE.UI.Elements {
    public class CarSelectorElement : MonoBehaviour
    {
        [SerializeField] private Image  carIcon;
        [SerializeField] private Button button;
        [SerializeField] private GameObject selectedContent;
        [SerializeField] private GameObject lockedContent;
        [SerializeField] private GameObject notAvailableContent;
        
        private PresetConfig currentCarPresetConfig;
        private RectTransform parentRectTransform;
        
        public PresetConfig PresetConfig => currentCarPresetConfig;

        [InstaBind] private Controller controller;

        private void Awake() {
            Insta.Init(this);
            // The parent RectTransform is cached here for the per-frame layout rebuilds.
            parentRectTransform = transform.parent.GetComponent<RectTransform>();
        }

        public void UpdateElement(PresetConfig carPresetConfig, CarSelectorStatus status)
        {
            currentCarPresetConfig = carPresetConfig;
            carIcon.sprite = currentCarPresetConfig.carSetupDefinition.icon;

            // Default Values
            selectedContent.SetActive(false);
            lockedContent.SetActive(false);
            notAvailableContent.SetActive(false);
            
            // NotSelected only resets scale, Selected adds the highlight and 1.2 scale, and Locked
            // keeps normal scale. Selected and Locked both show the not-available overlay when the
            // car is not unlocked, or the locked overlay when it is unlocked but not bought. A
            // status with no case gets no tween and no overlays.
            switch (status)
            {
                case CarSelectorStatus.NotSelected:
                    transform.DOScale(new Vector3(1f, 1f, 1f), 0.25f).SetEase(Ease.OutSine);
                    break;
                
                case CarSelectorStatus.Selected:
                    selectedContent.SetActive(true);
                    // Rebuilding the parent layout on every tween frame lets the row reflow as the
                    // tile grows.
                    transform.DOScale(new Vector3(1.2f, 1.2f, 1.2f), 0.25f).OnUpdate(UpdateParentLayoutGroup)
                        .SetEase(Ease.OutSine);
                    if (!currentCarPresetConfig.Status.isUnlocked)
                        notAvailableContent.SetActive(true);
                    else if (!currentCarPresetConfig.Status.isPurchased)
                        lockedContent.SetActive(true);
                    break;

                case CarSelectorStatus.Locked:
                    transform.DOScale(new Vector3(1f, 1f, 1f), 0.25f).SetEase(Ease.OutSine);
                    if (!currentCarPresetConfig.Status.isUnlocked)
                        notAvailableContent.SetActive(true);
                    else if (!currentCarPresetConfig.Status.isPurchased)
                        lockedContent.SetActive(true);
                    break;
            }
            
            button.onClick.RemoveAllListeners();
            // The lambda reads the field at click time, so it sends whichever preset the latest
            // UpdateElement stored. Removing listeners first avoids duplicate events.
            button.onClick.AddListener(() => controller.RaiseEvent(new SelectCarEvent(currentCarPresetConfig)));
        }
        
        private void UpdateParentLayoutGroup()
        {
            LayoutRebuilder.ForceRebuildLayoutImmediate(parentRectTransform);
        }
    }
}
