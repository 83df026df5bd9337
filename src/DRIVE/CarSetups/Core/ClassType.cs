namespace DRIVE.CarSetups.Core
{
    /// <summary>
    /// Car and race classes, lowest first. The order is relied on: classes are compared and
    /// stepped through by value, and a team's race classes are listed in this order.
    /// </summary>
    public enum ClassType
    {
        D = 0,
        A = 1,
        S = 2
    }
}
