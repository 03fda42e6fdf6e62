/*
 * Drives a one-second tick and reports how long the app was paused. Start begins a coroutine that
 * raises OnTickUpdate each second, and OnApplicationPause notes the time on pause and raises
 * OnApplicationResume on resume with the gap in seconds.
 */
using System;
using System.Collections;
using UnityEngine;

public class TimeLoopController : MonoBehaviour
{
    public static Action<float> OnApplicationResume;
    public static Action OnTickUpdate;

    public float TimeToTick { get; set; }
    public float DeltaTime { get; set; }

    private double timeStart;
    
    private WaitForSeconds timeCoroutine;

    private bool isStartComplete = false;

    void Start()
    {
        isStartComplete = true;
        TimeToTick = 1;
        // Cached so the loop does not allocate a new wait each second.
        timeCoroutine = new WaitForSeconds(TimeToTick);
        StartCoroutine(LoopTimeUpdate());
    }

    private IEnumerator LoopTimeUpdate()
    {
        while (true)
        {
            yield return timeCoroutine;
            OnTickUpdate?.Invoke();
        }
    }

    void OnApplicationPause(bool pause)
    {
        // Pause events that arrive before Start are ignored.
        if (!isStartComplete) return;

        if (pause)
        {
            //mark the time when pausing
            timeStart = DateTime.Now.Subtract(DateTime.MinValue).TotalMilliseconds;
        }
        else
        {
            //mark the time when resuming
            double r = DateTime.Now.Subtract(DateTime.MinValue).TotalMilliseconds;
            // Milliseconds are truncated to a whole number before scaling: a pause of 2500.7 ms
            // gives 2.5 seconds.
            DeltaTime = (int)(r - timeStart);

            DeltaTime = DeltaTime / 1000;

            //check the difference
            if (DeltaTime > 0)
                OnApplicationResume?.Invoke(DeltaTime);
        }
    }
}
