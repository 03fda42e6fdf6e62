using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Timers that run on their own GameObject in the current scene, so they go with the scene.
/// Each factory starts one and returns it; Stop ends it early. A timer removes its GameObject when
/// it is done.
/// </summary>
public class CoroutineUtils : MonoBehaviour
{
    /// <summary>Runs onDone once, after delay seconds.</summary>
    public static CoroutineUtils CreateCoroutine(float delay, Action onDone)
    {
        return Create("CoroutineUtils", Delay(delay, onDone));
    }

    /// <summary>
    /// Splits totalTime into repeat equal steps: after each step onTick gets the step number
    /// (1, 2, ... repeat), then onDone runs. With repeat 0 onDone runs after totalTime.
    /// </summary>
    public static CoroutineUtils CreateCoroutineByTotalTime(float totalTime, int repeat, Action onDone, Action<int> onTick = null)
    {
        return Create("CoroutineUtils", Count(totalTime, repeat, onDone, onTick));
    }

    /// <summary>Calls onTick every timestep seconds with the tick number (1, 2, ...) until Stop.</summary>
    public static CoroutineUtils CreateCoroutineRepeat(float timestep, Action<int> onTick)
    {
        return Create("CoroutineUtils", Repeat(timestep, onTick));
    }

    public void Stop()
    {
        StopAllCoroutines();
        Destroy(gameObject);
    }

    private static CoroutineUtils Create(string name, IEnumerator routine)
    {
        var utils = new GameObject(name).AddComponent<CoroutineUtils>();
        utils.StartCoroutine(utils.RunAndRemove(routine));
        return utils;
    }

    private IEnumerator RunAndRemove(IEnumerator routine)
    {
        yield return routine;
        Destroy(gameObject);
    }

    private static IEnumerator Delay(float delay, Action onDone)
    {
        yield return new WaitForSeconds(delay);
        onDone?.Invoke();
    }

    private static IEnumerator Count(float totalTime, int repeat, Action onDone, Action<int> onTick)
    {
        if (repeat <= 0)
        {
            yield return new WaitForSeconds(totalTime);
        }
        else
        {
            var step = totalTime / repeat;
            for (var tick = 1; tick <= repeat; tick++)
            {
                yield return new WaitForSeconds(step);
                onTick?.Invoke(tick);
            }
        }
        onDone?.Invoke();
    }

    private static IEnumerator Repeat(float timestep, Action<int> onTick)
    {
        for (var tick = 1; ; tick++)
        {
            yield return new WaitForSeconds(timestep);
            onTick?.Invoke(tick);
        }
    }
}
