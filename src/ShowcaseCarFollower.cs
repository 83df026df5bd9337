/*
 * Trails GameplayManager's current car each physics step, easing toward its position and its
 * heading only.
 */
using DRIVE.Rally.Managers;
using DRIVE.Utils;
using UnityEngine;

public class ShowcaseCarFollower : MonoBehaviour
{
    [SerializeField]
    private Transform carToFollow;

    [SerializeField] private float positionSmooth = 5;
    [SerializeField] private float rotationSmooth = 5;

    private void Start()
    {
        carToFollow = MonoBehaviourSingleton<GameplayManager>.Get.CurrentCarController.transform;
    }
    
    private void FixedUpdate()
    {
        if(carToFollow == null) return;
        // With a 0.02 s fixed step and positionSmooth 5, each step closes 10% of the remaining
        // gap.
        transform.position = Vector3.Lerp(transform.position, carToFollow.position, Time.fixedDeltaTime * positionSmooth);
        // Only yaw is kept, so the follower stays level while the car pitches or rolls.
        var targetRot = Quaternion.Euler(0, carToFollow.eulerAngles.y, 0);
        transform.rotation = Quaternion.Lerp(transform.rotation, targetRot, Time.fixedDeltaTime * rotationSmooth);
    }
}
