using System;

namespace DRIVE.CarSetups.Core
{
    /// <summary>
    /// The saved state of a car part: whether it is unlocked and whether it is bought.
    /// </summary>
    [Serializable]
    public struct StatusData
    {
        public bool isUnlocked;
        public bool isPurchased;
    }
}
