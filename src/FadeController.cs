using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Fades screens in and out through the CanvasGroup alpha of their root (one is added when
/// missing). Each method returns a coroutine for the caller to run with StartCoroutine or to
/// yield on; the callback runs when the fade has finished.
/// </summary>
public class FadeController
{
    private static FadeController instance;

    public static FadeController Instance => instance ?? (instance = new FadeController());

    /// <summary>Seconds a fade takes; a fast fade takes a third of it.</summary>
    public float FadeTime = 0.3f;

    private float Duration(bool isFast) => isFast ? FadeTime / 3f : FadeTime;

    /// <summary>Activates the object and raises its alpha from 0 to 1 after the delay.</summary>
    public IEnumerator ScreenFadeIn(GameObject screen, float delay = 0f, Action callback = null, bool isFast = false)
    {
        return ScreenFadeIn(new[] { screen }, delay, callback, isFast);
    }

    public IEnumerator ScreenFadeIn(GameObject[] screens, float delay = 0f, Action callback = null, bool isFast = false)
    {
        return Run(null, screens, true, delay, callback, isFast);
    }

    /// <summary>
    /// Lowers the object's alpha from 1 to 0 after the delay. With isDestroy the object is
    /// deactivated at the end; without it, it stays active and stops taking input.
    /// </summary>
    public IEnumerator ScreenFadeOut(GameObject screen, bool isDestroy = true, float delay = 0f, Action callback = null, bool isFast = false)
    {
        return ScreenFadeOut(new[] { screen }, isDestroy, delay, callback, isFast);
    }

    public IEnumerator ScreenFadeOut(GameObject[] screens, bool isDestroy = true, float delay = 0f, Action callback = null, bool isFast = false)
    {
        return Run(screens, null, isDestroy, delay, callback, isFast);
    }

    /// <summary>
    /// Fades from one screen to another. With isEnd the second screen fades in once the first has
    /// faded out; otherwise both fade at the same time. A missing first screen is skipped.
    /// </summary>
    public IEnumerator ScreenTransit(GameObject from, GameObject to, bool isEnd = false, float delay = 0f, bool isFast = false)
    {
        return ScreenTransit(new[] { from }, new[] { to }, isEnd, delay, isFast);
    }

    public IEnumerator ScreenTransit(GameObject[] from, GameObject[] to, bool isEnd = false, float delay = 0f, bool isFast = false)
    {
        // A screen in both lists stays on.
        to = to ?? new GameObject[0];
        var leaving = Array.FindAll(from ?? new GameObject[0], f => f != null && Array.IndexOf(to, f) < 0);
        if (!isEnd)
        {
            return Run(leaving, to, true, delay, null, isFast);
        }
        return Sequence(Run(leaving, null, true, delay, null, isFast), Run(null, to, true, 0f, null, isFast));
    }

    private static IEnumerator Sequence(IEnumerator first, IEnumerator second)
    {
        yield return first;
        yield return second;
    }

    /// <summary>
    /// Fades the hiding screens out and the showing ones in over the same time, deactivates the
    /// hidden ones when asked, then runs the callback.
    /// </summary>
    private IEnumerator Run(GameObject[] hiding, GameObject[] showing, bool deactivate, float delay, Action callback, bool isFast)
    {
        if (delay > 0f)
        {
            yield return new WaitForSeconds(delay);
        }

        var outGroups = Groups(hiding);
        var inGroups = Groups(showing);
        foreach (var group in outGroups)
        {
            group.interactable = false;
            group.blocksRaycasts = false;
        }
        foreach (var group in inGroups)
        {
            group.gameObject.SetActive(true);
            group.alpha = 0f;
            group.interactable = true;
            group.blocksRaycasts = true;
        }

        var duration = Duration(isFast);
        for (var elapsed = 0f; elapsed < duration; elapsed += Time.deltaTime)
        {
            SetAlpha(inGroups, elapsed / duration);
            SetAlpha(outGroups, 1f - elapsed / duration);
            yield return null;
        }
        SetAlpha(inGroups, 1f);
        SetAlpha(outGroups, 0f);

        if (deactivate)
        {
            foreach (var group in outGroups)
            {
                if (group != null)
                {
                    group.gameObject.SetActive(false);
                }
            }
        }
        callback?.Invoke();
    }

    private static void SetAlpha(List<CanvasGroup> groups, float alpha)
    {
        foreach (var group in groups)
        {
            if (group != null)
            {
                group.alpha = Mathf.Clamp01(alpha);
            }
        }
    }

    private static List<CanvasGroup> Groups(GameObject[] screens)
    {
        var groups = new List<CanvasGroup>();
        foreach (var screen in screens ?? new GameObject[0])
        {
            if (screen == null)
            {
                continue;
            }
            var group = screen.GetComponent<CanvasGroup>();
            if (group == null)
            {
                group = screen.AddComponent<CanvasGroup>();
            }
            groups.Add(group);
        }
        return groups;
    }
}
