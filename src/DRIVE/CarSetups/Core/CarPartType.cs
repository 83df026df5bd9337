/*
 * Car part kinds, from body panels to exhaust, spoiler and wheels.
 */
namespace DRIVE.CarSetups.Core
{
    public enum CarPartType
    {
        Bonnet,
        Fenders,
        BumperFront,
        BumperRear,
        Exhaust,
        Spoiler,
        Wheels
    }
}
