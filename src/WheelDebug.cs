/*
 * Runs a standing-start test on a WheelController. StartDebug waits for the wheel to be still,
 * then for it to move, then starts MeasureRPM. It logs cumulative times to 10 m/s and to 100 km/h.
 * MeasureRPM loops until stopped and writes rpm, ground speed, tread speed and their percentage
 * difference to serialized fields for the inspector.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using NWH.WheelController3D;

public class WheelDebug : MonoBehaviour
{
    WheelController wheel;

    [SerializeField] private float wheelRPM;
    [SerializeField] private float wheelSpeed;
    [SerializeField] private float wheelRotationSpeed;

    [Tooltip("Percentage difference")]
    [Space(3)]
    [SerializeField] private float wheelSpeedDifference;



    private void Awake()
    {
        wheel = GetComponent<WheelController>();
    }

    public void StartDebug()
    {
        StopAllCoroutines();
        StartCoroutine(MeasureWheel());
    }

    IEnumerator MeasureWheel()
    {
        // Below 0.05 counts as stopped; the same threshold is used to detect movement below.
        while (wheel.speed >= 0.05f)
        {
            yield return null;
        }

        Debug.LogError("Wheel reset.");

        while (wheel.speed < 0.05f)
        {
            yield return null;
        }

        Debug.LogError("Wheel measure start.");

        StartCoroutine(MeasureRPM());

        float time = 0;

        // 10 m/s is the 36 km/h reported in the log below.
        while (wheel.speed < 10f)
        {
            time += Time.deltaTime;
            yield return null;
        }

        Debug.LogError("36kph acceleration time: " + time.ToString("F3") + "s");

        while (wheel.speed < (100 / 3.6f))
        {
            time += Time.deltaTime;

            yield return null;
        }

        Debug.LogError("100kph acceleration time: " + time.ToString("F3") + "s");

        StartCoroutine(MeasureRPM());
    }

    IEnumerator MeasureRPM()
    {
        wheelRPM = 0;
        wheelSpeed = 0;
        wheelRotationSpeed = 0;
        wheelSpeedDifference = 0;

        while (true)
        {
            //radians per second to rotations per minute
            wheelRPM = Mathf.Abs(wheel.angularVelocity) / (Mathf.PI * 2) * 60;
            wheelSpeed = Mathf.Abs(wheel.speed);
            // Tread surface speed is |angularVelocity| * radius: 20 rad/s on a 0.35 radius gives 7
            // m/s.
            wheelRotationSpeed = Mathf.Abs(wheel.angularVelocity) * wheel.radius;
            // Positive when the tread turns faster than the wheel travels. A tread speed of 11 m/s
            // against a ground speed of 10 m/s gives 10 percent.
            wheelSpeedDifference = ((wheelRotationSpeed / wheelSpeed) - 1f) * 100f;

            yield return null;
        }

    }
}
