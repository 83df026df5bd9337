using UnityEngine;
using Object = UnityEngine.Object;

namespace DRIVE.Utils
{
    public static class PrefabLoader
    {
        /// <summary>
        /// Load Prefab From Resources
        /// </summary>
        public static GameObject LoadPrefab(string path)
        {
            // The path is relative to a Resources folder, without extension. Returns null if
            // nothing is there.
            return Resources.Load<GameObject>(path);
        }


        /// <summary>
        /// Instantiates a prefab from the Resources folder under the parent and returns its component of type T
        /// </summary>
        public static T CreatePrefabAs<T>(string path, Transform parent)
        {
            // A missing prefab makes Instantiate throw. A missing component returns null.
            return Object.Instantiate(Resources.Load<GameObject>(path), parent).GetComponent<T>();
        }

    }
}
