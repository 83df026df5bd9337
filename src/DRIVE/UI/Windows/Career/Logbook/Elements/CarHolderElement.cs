/*
 * Wraps the garage car preview holder so logbook pages rebuild the preview only on the first call
 * or when the car name or class changes.
 */
using System;
using Cysharp.Threading.Tasks;
using DRIVE.CarSetups.Core;
using DRIVE.CarSetups.Definitions;
using DRIVE.UI.Windows.Garage;

namespace DRIVE.UI.Windows.Career.Logbook.Elements
{
    public class CarHolderElement : CarPresetPreviewHolder
    {
        CarSetupDefinition currentCarSetupDefinition;
        ClassType currentClassType;
        
        public async UniTask Init(CarSetupDefinition carSetup, ClassType classType)
        {
            // Cars are compared by carName, not by reference. The cache is written only after
            // InitFromCarSetup finishes, so if it throws, the cache stays unchanged and the next
            // call tries again.
            if (currentCarSetupDefinition == null || carSetup.carName != currentCarSetupDefinition.carName || classType != currentClassType)
            {
                await InitFromCarSetup(carSetup, classType);
                currentCarSetupDefinition = carSetup;
                currentClassType = classType;
            }
        }
    }
}
