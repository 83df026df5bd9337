// Placeholders for types the physics stand-ins refer to and another helper owns; the lead drops
// this file when the owners' types arrive.
namespace UnityEngine.Events
{
    public abstract partial class UnityEventBase
    {
    }

    public partial class UnityEvent : UnityEventBase
    {
        public void Invoke() { }
    }
}
