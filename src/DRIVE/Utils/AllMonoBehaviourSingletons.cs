/*
 * Keeps a shared list of singleton components and destroys all their game objects together, using
 * Destroy in play mode and DestroyImmediate otherwise.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DRIVE.Utils
{
    public static class AllMonoBehaviourSingletons
    {
        public static readonly List<IMonoBehaviourSingleton> Singletons = new();

        /// <summary>
        /// Destroys all instantiated Singleton Instances, intended for use during a scene change.
        /// </summary>
        public static void DestroyAll()
        {
            // Loops over a copy, because destroying an object can remove it from Singletons while
            // the loop runs.
            var singletons = Singletons.ToList();
            if (Application.isPlaying)
            {
                singletons.ForEach(s => Object.Destroy(s.GameObject));
            }
            else
            {
                singletons.ForEach(s => Object.DestroyImmediate(s.GameObject));
            }
            Singletons?.Clear();
        }
    }
}
