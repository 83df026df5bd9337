/*
 * A serializable reward that belongs to a race track. Its type decides whether it unlocks a car
 * preset or a car part, and UnlockReward sends it to the matching path. Each path does nothing if
 * the item is already owned, unless forced, and it can await the unlock window afterward. Any
 * other type value does nothing.
 */
using System;
using Cysharp.Threading.Tasks;
using DRIVE.CarSetups.Core;
using DRIVE.CarSetups.Definitions;
using DRIVE.CarSetups.Presets;
using DRIVE.Managers;
using DRIVE.UI.Core;
using DRIVE.Utils;
using UnityEngine;

namespace DRIVE.UI.Windows.Career.Definitions
{
    [Serializable]
    public class RaceReward
    {
        public RaceRewardType type;
        public CarPartDefinition carPartDefinition;
        public ClassType classType;
        public CarSetupDefinition carSetupDefinition;

        private bool IsCarPartType()
        {
            return type == RaceRewardType.CarPart;
        }

        private bool IsCarSetupType()
        {
            return type == RaceRewardType.CarSetup;
        }

        public async UniTask UnlockReward(bool force = false, bool showUnlockWindow = true)
        {
            if (IsCarSetupType())
            {
                await UnlockCarReward(force, showUnlockWindow);
            } else if (IsCarPartType())
            {
                await UnlockCarPartReward(force, showUnlockWindow);
            }
        }

        private async UniTask UnlockCarReward(bool force, bool showUnlockWindow)
        {
            PresetConfig presetConfig = MonoBehaviourSingleton<CarPresetsManager>.Get.GetPreset(carSetupDefinition, classType);

            // Without force, an already unlocked preset returns early, so no window shows.
            if (!force && presetConfig.Status.isUnlocked)
                return;

            // When forced on a preset that is already unlocked and not purchasable, UnlockCar is
            // skipped but the window still shows.
            if (presetConfig.Status.IsPurchasable || !presetConfig.Status.isUnlocked)
            {
                MonoBehaviourSingleton<CarPresetsManager>.Get.UnlockCar(carSetupDefinition, classType);
            }

            if (showUnlockWindow)
            {
                // The reward completes only after the unlock window's Flow returns.
                await ScreenSingleton<CarUnlockWindow, Metagame.Events.VoidC>.Get.Flow(carSetupDefinition, classType);
            }
        }

        private async UniTask UnlockCarPartReward(bool force, bool showUnlockWindow)
        {
            // The early return needs the part to be both unlocked and purchased. If either is
            // missing, Purchase runs.
            if (!force && carPartDefinition.IsUnlocked && carPartDefinition.IsPurchased)
                return;

            carPartDefinition.Purchase(true, true, false);

            if (showUnlockWindow)
            {
                // The reward completes only after the part window's Flow returns.
                await ScreenSingleton<CarPartUnlockWindow, Metagame.Events.VoidC>.Get.Flow(carPartDefinition);
            }
        }


        public enum RaceRewardType
        {
            CarPart,
            CarSetup,
        }
    }
}
