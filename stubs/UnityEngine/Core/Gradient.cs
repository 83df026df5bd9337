// Stand-in for Unity's UnityEngine.Gradient: the type of a serialized gradient field, which the
// game only holds.
using System;

namespace UnityEngine
{
    [Serializable]
    public partial class Gradient
    {
    }
}
