using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Calibration screen. Taps in the central box are timed against the audio clip's position modulo
/// 0.5 seconds. The average of the last four taps is saved as the driver latency.
/// </summary>
public class AudioLagCalibration : MonoBehaviour
{
    private float averageLag = 0.0f;
    private List<float> measurements = new List<float>();

    private void Start()
    {
        audio.Play();
    }

    private void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            // This is the same centre box drawn in OnGUI: a half-width, half-height rect inset by
            // a quarter on each side.
            var rect = new Rect(Screen.width / 4, Screen.height / 4, Screen.width / 2, Screen.height / 2);
            if (rect.Contains(Input.mousePosition))
                MeasureDelay();
        }
    }

    private void MeasureDelay()
    {
        // Reduces the clip time to the offset within a 0.5 s period. For example, a tap at 3.62 s
        // gives 0.12.
        var relativeTime = audio.time % 0.5f;

        measurements.Add(relativeTime);
        // Keeps a sliding window of at most four samples. The oldest sample is dropped first.
        if (measurements.Count > 4)
            measurements.RemoveAt(0);

        // Figure out the average lag. Offsets wrap at 0.5 s, so each is taken within a quarter period
        // of the first: taps just before and just after the beat (0.48 and 0.02) average to the
        // beat, not to 0.25.
        float averageLagCalc = 0;
        foreach (var amount in measurements)
        {
            averageLagCalc += (amount - measurements[0] + 0.75f) % 0.5f - 0.25f;
        }

        averageLag = (measurements[0] + averageLagCalc / measurements.Count + 0.5f) % 0.5f;
    }

    private void OnGUI()
    {
        var labelRect = new Rect(0, 40, Screen.width, 40);
        GUI.Label(labelRect, string.Format("Tap to the beat to measure audio lag: {0:0.000}ms", averageLag));

        var areaRect = new Rect(Screen.width / 4, Screen.height / 4, Screen.width / 2, Screen.height / 2);
        GUI.Box(areaRect, "TAP");

        if ( GUI.Button(new Rect(10,10,100,100), "Menu") )
        {
            // The latency is saved only when leaving through the Menu button.
            UserStats.AudioDriverLatency = averageLag;
            Application.LoadLevel("MainMenu");
        }
    }
}
