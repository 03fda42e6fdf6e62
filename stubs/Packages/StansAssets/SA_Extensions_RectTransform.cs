// Stand-in for Stan's Assets' RectTransform extensions: Reset stretches a rect over its whole parent.
using UnityEngine;

public static class SA_Extensions_RectTransform
{
    /// <summary>Anchors at the parent's corners, no offsets, pivot in the middle, scale 1.</summary>
    public static void Reset(this RectTransform rect)
    {
        rect.anchorMin = Vector2.zero;
        rect.anchorMax = Vector2.one;
        rect.pivot = new Vector2(0.5f, 0.5f);
        rect.offsetMin = Vector2.zero;
        rect.offsetMax = Vector2.zero;
        rect.localScale = Vector3.one;
    }
}
