// Stand-in for Odin Inspector's Sirenix.Utilities LINQ helpers (called members only).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Sirenix.Utilities
{
    public static partial class LinqExtensions
    {
        /// <summary>Runs the action on each element; returns the source.</summary>
        public static IEnumerable<T> ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source.ToList()) action(item);
            return source;
        }
    }
}
