// Stand-in for Unity.Burst: the attribute that asks Burst to compile a job; here jobs run as
// ordinary C#.
using System;

namespace Unity.Burst
{
    [AttributeUsage(AttributeTargets.Struct | AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Assembly)]
    public partial class BurstCompileAttribute : Attribute
    {
    }
}
