/*
 * An empty UIElementInfo subclass, hidden from the Add Component menu.
 */
using UnityEngine;
using UnityEngine.UI;
using Rewired.UI.ControlMapper;

namespace DRIVE.UI.Windows.Options.ControlMapper.Scripts
{
    [AddComponentMenu("")]
    public class ButtonInfo : UIElementInfo
    {
    }
}
