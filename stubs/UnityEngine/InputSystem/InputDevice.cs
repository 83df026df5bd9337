// Stand-in for the Input System's UnityEngine.InputSystem.InputDevice (and its base
// InputControl): the game only names the type. Plain.
namespace UnityEngine.InputSystem
{
    public abstract partial class InputControl
    {
    }

    public partial class InputDevice : InputControl
    {
    }
}
