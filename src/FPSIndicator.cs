/*
 * Shows frames per second on a UILabel, averaged over the last 50 frame intervals, and offers a
 * static switch for vertical sync.
 */
using System.Collections.Generic;
using UnityEngine;

public class FPSIndicator : MonoBehaviour
{
    private const int maxTicks = 50;
    private readonly List<float> ticks = new List<float>(maxTicks);
    private float sumTick;
    private float prevTickTime;
    private UILabel indicator;

    private void Start()
    {
        prevTickTime = Time.realtimeSinceStartup;
        indicator = gameObject.GetComponent<UILabel>();
    }

    private void Update()
    {
        var curTickTime = Time.realtimeSinceStartup - prevTickTime;
        prevTickTime = Time.realtimeSinceStartup;

        // The running sum adds the newest interval and subtracts any interval dropped from the
        // window.
        sumTick += curTickTime;
        ticks.Add(curTickTime);
        if (ticks.Count > maxTicks)
        {
            sumTick -= ticks[0];
            ticks.RemoveAt(0);
        }

        // Frame count over total time: 50 intervals summing to 1.25 s show 40.0.
        var fps = ticks.Count / sumTick;

        indicator.text = string.Format("{0:F1}", fps);
    }

    public static void InitializeVSync() 
    {
        // Waits two vertical blanks per frame, so a 60 Hz display runs at no more than 30 fps.
        QualitySettings.vSyncCount = 2;
    }
}
