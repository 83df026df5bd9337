// Stand-in for Odin Inspector's Sirenix.Utilities collection helpers (called members only).
using System.Collections.Generic;

namespace Sirenix.Utilities
{
    public static partial class CollectionExtensions
    {
        /// <summary>True for a null or empty list. Lists only: strings keep the game's own
        /// IsNullOrEmpty extension.</summary>
        public static bool IsNullOrEmpty<T>(this IList<T> list) => list == null || list.Count == 0;
    }
}
