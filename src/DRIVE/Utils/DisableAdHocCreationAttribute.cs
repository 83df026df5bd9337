/*
 * Abstract class marker: derived attributes stop MonoBehaviourSingleton from creating missing
 * instances.
 */
using System;

namespace DRIVE.Utils
{
    [AttributeUsage(AttributeTargets.Class)]
    public abstract class DisableAdHocCreationAttribute : Attribute
    {
    }
}
