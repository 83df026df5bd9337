using UnityEngine;

namespace Showcase
{
    /// <summary>
    /// Turntable of the showcase: once LoopRotator is called, turns this object around its axis
    /// at a constant speed, round and round, for as long as it is active. Put on the car's stand it
    /// spins the car; put on a pivot that holds the camera it orbits the camera around the car.
    /// </summary>
    public class ShowcaseRotator : MonoBehaviour
    {
        [SerializeField] private Vector3 axis = Vector3.up;
        [SerializeField] private float degreesPerSecond = 15f;
        private bool looping;

        /// <summary>
        /// Starts the endless turn. Calling it again changes nothing.
        /// </summary>
        public void LoopRotator()
        {
            looping = true;
        }

        void Update()
        {
            if (!looping)
            {
                return;
            }

            transform.Rotate(axis, degreesPerSecond * Time.deltaTime, Space.World);
        }
    }
}
