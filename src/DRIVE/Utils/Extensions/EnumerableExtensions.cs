using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;

namespace DRIVE.Utils.Extensions
{
    public static class EnumerableExtensions
    {
        /// <summary>
        /// A random element, or default when there is none.
        /// </summary>
        public static T PickRandom<T>(this IEnumerable<T> source)
        {
            var list = source as IList<T> ?? source.ToList();
            return list.Count == 0 ? default : list[UnityEngine.Random.Range(0, list.Count)];
        }

        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source.ToList())
            {
                action(item);
            }
        }

        /// <summary>
        /// Runs the function for each element in turn, each awaited before the next starts.
        /// </summary>
        public static async UniTask ForEachAsync<T>(this IEnumerable<T> source, Func<T, UniTask> func)
        {
            foreach (var item in source.ToList())
            {
                await func(item);
            }
        }

        public static string ToStringPretty<T>(this IEnumerable<T> source)
        {
            return "[" + string.Join(", ", source.Select(item => item?.ToString() ?? "null")) + "]";
        }
    }
}
