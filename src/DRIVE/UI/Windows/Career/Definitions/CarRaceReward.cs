/*
 * Grants a car setup in a given class as a reward. Unless forced, it returns early when the
 * presets manager already reports that pair unlocked. Otherwise it unlocks the pair and, while
 * showUnlockWindow stays true, awaits the car unlock window's flow before completing.
 */
using System;
using Cysharp.Threading.Tasks;
using DRIVE.CarSetups.Core;
using DRIVE.CarSetups.Definitions;
using DRIVE.Managers;
using DRIVE.Metagame.Events;
using DRIVE.UI.Core;
using DRIVE.Utils;
using UnityEngine;

namespace DRIVE.UI.Windows.Career.Definitions
{
    [Serializable]
    public class CarRaceReward
    {
        public ClassType                classType;
        public CarSetupDefinition carSetupDefinition;

        public async UniTask UnlockReward(bool force = false, bool showUnlockWindow = true)
        {
            if (!force && MonoBehaviourSingleton<CarPresetsManager>.Get.IsUnlocked(carSetupDefinition, classType))
            {
                return;
            }

            MonoBehaviourSingleton<CarPresetsManager>.Get.UnlockCar(carSetupDefinition, classType);

            if (showUnlockWindow)
            {
                await ScreenSingleton<CarUnlockWindow, VoidC>.Get.Flow(carSetupDefinition,classType);
            }
        }
    }
}
