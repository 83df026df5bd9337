/*
 * Picks the speed unit: miles or kilometres per hour.
 */
namespace UnityStandardAssets.Vehicles.Car
{
    internal enum SpeedType
    {
        MPH,
        KPH
    }  
}
