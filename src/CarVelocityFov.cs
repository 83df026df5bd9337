/*
 * Widens a Cinemachine camera's field of view with the current car's speed, once per frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Cinemachine;
using DRIVE.Rally.Managers;
using DRIVE.Utils;
public class CarVelocityFov : MonoBehaviour
{
    [SerializeField] CinemachineVirtualCamera cam;

    [SerializeField] private float minFov = 65;
    [SerializeField] private float maxFov = 80;

    void Start()
    {
        StartCoroutine(UpdateFOV());
    }

    IEnumerator UpdateFOV()
    {
        // Waits until GameplayManager has a car controller; Unity's bool conversion treats a
        // missing one as false.
        while (!GameplayManager.Get.CurrentCarController)
        {
            yield return null;
        }

        while (true)
        {
            float speed = GameplayManager.Get.CurrentCarController.Rigidbody.velocity.magnitude;
            // Lerp clamps its factor. With the defaults, 20 m/s gives an FOV of 72.5, and from 40
            // m/s (144 km/h) upward it stays at 80.
            cam.m_Lens.FieldOfView = Mathf.Lerp(minFov, maxFov, speed / 40f);

            yield return null;
        }
    }
}
