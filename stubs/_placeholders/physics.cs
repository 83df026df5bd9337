// Placeholders for types the physics stand-ins refer to and another helper owns; the lead drops
// this file when the owners' types arrive.
namespace Unity.Collections
{
    public partial struct NativeArray<T> where T : struct
    {
    }
}

namespace UnityEngine
{
    public partial class Mesh : Object
    {
    }
}

namespace UnityEngine.Audio
{
    public partial class AudioMixerGroup : Object
    {
    }
}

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
