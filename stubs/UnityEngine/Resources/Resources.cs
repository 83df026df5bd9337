// Stand-in for Unity's UnityEngine.Resources: loads from the content database
// (UnityEngine.StandIn.ContentDatabase): Load("a/b") reads content/a/b.json; a path content does
// not hold gives a blank prefab for a GameObject (or plain Object) and null for data.
using System;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public static partial class Resources
    {
        public static Object Load(string path) => Load(path, typeof(Object));

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        public static Object Load(string path, Type systemTypeInstance)
            => ContentDatabase.LoadOrPlaceholder(Normalize(path), systemTypeInstance);

        /// <summary>Every asset under the folder that can be this type; empty when there is none.</summary>
        public static T[] LoadAll<T>(string path) where T : Object
            => ContentDatabase.Under(Normalize(path))
                .Where(e => ContentDatabase.Fits(e, typeof(T)))
                .Select(e => ContentDatabase.Load(e, typeof(T)))
                .OfType<T>()
                .ToArray();

        /// <summary>Done on the next frame; loaded assets stay shared.</summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            var operation = new AsyncOperation();
            EngineLoop.NextFrame(operation.Complete);
            return operation;
        }

        private static string Normalize(string path) => (path ?? "").Replace('\\', '/').Trim('/');
    }
}
