/*
 * Eases this object's local height toward the lowest of the four assigned wheel visuals each
 * frame. It does nothing until AssignWheels is called, because Awake empties any list set in the
 * Inspector.
 */
using System.Collections.Generic;
using System.Linq;
using DRIVE.Rally.Car;
using UnityEngine;

namespace DRIVE.Rally
{
    public class FollowerObject : MonoBehaviour
    {
        [SerializeField]
        private List<Transform> wheels = new List<Transform>();

        [SerializeField]
        private float smooth = 20f;

        private void Awake()
        {
            wheels = new List<Transform>();
        }

        public void AssignWheels(CarVisualController controller)
        {
            wheels = new List<Transform>()
            {
                controller.wheelFLController.Visual.transform,
                controller.wheelFRController.Visual.transform,
                controller.wheelRLController.Visual.transform,
                controller.wheelRRController.Visual.transform
            };
        }

        private void Update()
        {
            if (wheels.Count <= 0) {return;}

            var yPos = wheels.Min(wheel => wheel.localPosition.y);


            Vector3 newLocalPosition = new Vector3(transform.localPosition.x, yPos, transform.localPosition.z);



            // Each frame covers a fraction of the gap: at 60 fps with smooth 20 that is about a
            // third, and a factor above 1 clamps to the target.
            transform.localPosition = Vector3.Lerp(transform.localPosition, newLocalPosition, Time.deltaTime * smooth);
        }
    }
}
