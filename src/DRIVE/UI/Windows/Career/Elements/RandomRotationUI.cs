/*
 * Sets a random local rotation about a fixed axis once in Awake, and again whenever Rotate is
 * called.
 */
using UnityEngine;
namespace DRIVE.UI.Windows.Career.Elements
{
    public class RandomRotationUI : MonoBehaviour
    {
        [SerializeField]
        private Vector2 rotationRange;

        [SerializeField]
        private Vector3 rotationAxis;

        private void Awake()
        {
            Rotate();
        }

        public void Rotate()
        {
            // Replaces the whole local rotation. For example, range (-5, 5) with axis (0, 0, 1)
            // gives a z angle anywhere from -5 to 5 degrees.
            transform.localEulerAngles = UnityEngine.Random.Range(rotationRange.x, rotationRange.y) * rotationAxis;
        }
    }
}
