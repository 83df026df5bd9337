// Stand-in for Rewired's Control Mapper Rewired.UI.ControlMapper.UIElementInfo: the base of the
// components that tag a Control Mapper UI element. No behaviour.
using UnityEngine;

namespace Rewired.UI.ControlMapper
{
    public abstract partial class UIElementInfo : MonoBehaviour
    {
    }
}
