// Part of the Unity stand-in: list removal by reference. Unity's Object.Equals treats two
// destroyed objects as equal, so the engine's own lists must not rely on it.
using System.Collections.Generic;

namespace UnityEngine.StandIn
{
    internal static class RefList
    {
        public static bool RemoveRef<T>(this List<T> list, T item) where T : class
        {
            var i = list.IndexOfRef(item);
            if (i < 0) return false;
            list.RemoveAt(i);
            return true;
        }

        public static int IndexOfRef<T>(this List<T> list, T item) where T : class
        {
            for (var i = 0; i < list.Count; i++)
            {
                if (ReferenceEquals(list[i], item)) return i;
            }
            return -1;
        }
    }
}
