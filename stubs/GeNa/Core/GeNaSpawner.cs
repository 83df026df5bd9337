// Stand-in for GeNa's GeNa.Core.GeNaSpawner and its Constants: holds its rotation settings; it
// has no prototypes here, so a spawn places nothing.
using UnityEngine;

namespace GeNa.Core
{
    public partial class GeNaSpawner : ScriptableObject
    {
        private Constants.RotationAlgorithm rotationAlgorithm;
        private Vector2 rotationRange;
        private float rotation;

        /// <summary>Readies the spawner's data for spawning.</summary>
        public void Load() { }

        public void UpdateRotation(Constants.RotationAlgorithm algorithm, Vector2 range, float value)
        {
            rotationAlgorithm = algorithm;
            rotationRange = range;
            rotation = value;
        }

        /// <summary>Places the spawner's prototypes around the point; there are none here.</summary>
        public void Spawn(Vector3 position) { }
    }

    public static partial class Constants
    {
        public enum RotationAlgorithm
        {
            None,
        }
    }
}
