/*
 * Shows a frame rate on the sibling Text, refreshed about once per real-time second, as the count
 * of stored unscaled frame deltas divided by their sum.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;


public class FpsCounter : MonoBehaviour
{
    List<float> deltaTimes = new List<float>();
    private float lastUpdate;
    private Text text;

    private void Start()
    {
        lastUpdate = Time.realtimeSinceStartup;
        text = GetComponent<Text>();
    }
    private void Update()
    {
        deltaTimes.Add(Time.unscaledDeltaTime);

        if (Time.realtimeSinceStartup - 1 > lastUpdate)
        {
            float sum = deltaTimes.Sum();
            // Example: 60 frames totalling 1.0 s give 60; 30 frames totalling 1.2 s give 25.
            float sample = deltaTimes.Count / sum;
            text.text = string.Format("{0}fps", Mathf.RoundToInt(sample));
            deltaTimes.Clear();
            lastUpdate = Time.realtimeSinceStartup;
        }
    }
}
