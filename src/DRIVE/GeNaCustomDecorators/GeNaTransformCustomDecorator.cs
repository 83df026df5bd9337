/*
 * Adjusts a placed object's transform in this order: a random local X/Z offset, a random local
 * yaw, snapping to the ground height, then tilting to the ground normal while keeping the yaw.
 * Position changes before snapping so the ground is sampled at the final X and Z. The offset is
 * added to the current position, so each call moves the object further.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace DRIVE.GeNaCustomDecorators
{
    public class GeNaTransformCustomDecorator : GeNaSnappingCustomDecorator
    {
        [SerializeField] private bool randomRotation;
        [SerializeField] private Vector2 rotationYRange;
        [SerializeField] private bool randomPosition;
        [SerializeField] private Vector2 positionXRange;
        [SerializeField] private Vector2 positionZRange;

        public override async UniTask Perform()
        {
            if (randomPosition)
            {
                transform.localPosition += new Vector3(
                    Random.Range(positionXRange.x, positionXRange.y), 
                    0, 
                    Random.Range(positionZRange.x, positionZRange.y)
                );
            }
            
            if (randomRotation)
            {
                transform.localEulerAngles = new Vector3(
                    transform.localEulerAngles.x, 
                    Random.Range(rotationYRange.x, rotationYRange.y), 
                    transform.localEulerAngles.z);
            }
            
            if (snapToGround)
            {
                var y = GetGroundPosition(transform.position, 2);
                transform.position = new Vector3(transform.position.x, y, transform.position.z);
            }
            
            if (conformToSlope)
            {
                if (!randomRotation)
                {
                    // Without a random yaw, the local rotation is reset so that an earlier tilt is
                    // not compounded into the new one.
                    transform.localEulerAngles = Vector3.zero;
                }
                
                var normal = GetGroundNormal(transform.position);
                // LookRotation aims forward along the normal, and the 90 degree turn about X then
                // brings the up axis onto the normal. The final turn about that up axis restores
                // the yaw read before tilting.
                var q = Quaternion.LookRotation(normal, Vector3.right)
                        * Quaternion.AngleAxis(90f, Vector3.right)
                        * Quaternion.AngleAxis(transform.eulerAngles.y, Vector3.up);
        
                var rotation = q.eulerAngles;
                transform.eulerAngles = new Vector3(rotation.x, rotation.y, rotation.z);
            }
        }
    }
}
