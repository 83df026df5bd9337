/*
 * Times a Rigidbody's standing-start runs. StartTimer restarts MeasureAcceleration. That coroutine
 * waits for the body to be still, then waits for it to move, then starts MeasureQuarter alongside
 * itself. It logs cumulative times to 100, 150 and 200 km/h, while MeasureQuarter logs the
 * quarter-mile time. Both coroutines sample once per rendered frame, so each result can be off by
 * up to one frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


/*
 This script calculates the time it takes for 100kph acceleration, et al. Add this component to a car and use context menu -> StartTimer while car is standing still
 */
[RequireComponent(typeof(Rigidbody))]
[AddComponentMenu("Acceleration Timer")]
public class AccTimer : MonoBehaviour
{
    Rigidbody rb;

    private void Awake()
    {
        rb = GetComponent<Rigidbody>();
    }

    [ContextMenu("StartTimer")]
    public void StartTimer()
    {
        // Stopping every coroutine also ends a MeasureQuarter left over from an earlier start, so
        // two runs never log over each other.
        StopAllCoroutines();
        StartCoroutine(MeasureAcceleration());
    }

    //Measures the acceleration times of a car
    IEnumerator MeasureAcceleration()
    {
        // Below 0.05 m/s counts as standing still, so a car that is already moving must stop
        // before timing can begin.
        while(rb.velocity.magnitude >= 0.05f)
        {
            yield return null;
        }

        Debug.LogError("Acceleration timer reset.");

        while (rb.velocity.magnitude < 0.05f)
        {
            yield return null;
        }

        Debug.LogError("Acceleration timer start.");

        StartCoroutine(MeasureQuarter());

        float time = 0;       

        // 100 / 3.6 converts km/h to m/s, about 27.78 m/s. time is never reset, so the 150 and 200
        // figures are measured from the start, not as splits.
        while (rb.velocity.magnitude < (100 / 3.6f))
        {
            time += Time.deltaTime;

            yield return null;
        }

        Debug.LogError("100kph acceleration time: " + time.ToString("F3") + "s");

        while (rb.velocity.magnitude < (150 / 3.6f))
        {
            time += Time.deltaTime;
            yield return null;
        }

        Debug.LogError("150kph acceleration time: " + time.ToString("F3") + "s");

        while (rb.velocity.magnitude < (200 / 3.6f))
        {
            time += Time.deltaTime;
            yield return null;
        }

        Debug.LogError("200kph acceleration time: " + time.ToString("F3") + "s");
    }

    IEnumerator MeasureQuarter()
    {
        float time = 0;
        float distance = 0;

        Vector3 lastPosition = rb.position;

        // 402.336 m is a quarter mile. Distance is summed frame by frame along the path, so it
        // counts driven length, not straight-line displacement.
        while(distance < 402.336f)
        {
            distance += Vector3.Distance(rb.position, lastPosition);
            time += Time.deltaTime;
            lastPosition = rb.position;
            yield return null;
        }

        Debug.LogError("1/4mile time: " + time.ToString("F3") + "s");
    }
}
