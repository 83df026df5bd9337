using UnityEngine;

namespace DRIVE.Utils
{
    /// <summary>
    /// Non-generic view of a MonoBehaviourSingleton, so AllMonoBehaviourSingletons can hold every kind.
    /// </summary>
    public interface IMonoBehaviourSingleton
    {
        GameObject GameObject { get; }
    }
}
