// Stand-in for Unity's AOT.MonoPInvokeCallbackAttribute: marks a static method that native code
// calls back. Holds the delegate type; nothing else.
using System;

namespace AOT
{
    [AttributeUsage(AttributeTargets.Method)]
    public partial class MonoPInvokeCallbackAttribute : Attribute
    {
        public MonoPInvokeCallbackAttribute(Type type) { }
    }
}
