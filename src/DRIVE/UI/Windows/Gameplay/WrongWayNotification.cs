/*
 * Adds nothing to IngameNotification, so it behaves exactly as that base class.
 */
using UnityEngine;

namespace DRIVE.UI.Windows.Gameplay
{
    public class WrongWayNotification : IngameNotification
    {

    }
}
