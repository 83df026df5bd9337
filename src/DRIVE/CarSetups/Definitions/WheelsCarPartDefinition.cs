/*
 * Adds nothing to CarPartDefinition; wheel loading is chosen by carPartType, not by this type.
 */
using UnityEngine;

namespace DRIVE.CarSetups.Definitions
{
    [CreateAssetMenu(fileName = nameof(WheelsCarPartDefinition), menuName = "#DRIVE/CarSetup/Car Part - Wheels")]
    public class WheelsCarPartDefinition : CarPartDefinition
    {
    }
}
