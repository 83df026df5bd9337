/*
 * Sets the chromatic aberration intensity of a post-process Volume from the current car's speed,
 * once per frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using DRIVE.Rally.Managers;
using DRIVE.Utils;

public class CarVelocityPP : MonoBehaviour
{
    [SerializeField] Volume postProcess;
    ChromaticAberration chromaticAberration;

    [SerializeField] private float minCA = 0.06f;
    [SerializeField] private float maxCA = 0.5f;

    void Start()
    {
        // TryGet fetches the ChromaticAberration component from the profile. Override then sets
        // its value and marks it as overridden so the volume applies it.
        postProcess.profile.TryGet<ChromaticAberration>(out chromaticAberration);
        StartCoroutine(UpdateEffects());
    }

    IEnumerator UpdateEffects()
    {
        while (true)
        {
            float speed = GameplayManager.Get.CurrentCarController.Rigidbody.velocity.magnitude;
            // Speeds of 40 m/s and above clamp to maxCA. 20 m/s gives 0.06 + 0.5 * 0.44 = 0.28.
            chromaticAberration.intensity.Override(Mathf.Lerp(minCA, maxCA, speed / 40f));

            yield return null;
        }
    }
}
