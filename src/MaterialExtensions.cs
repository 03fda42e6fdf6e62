using UnityEngine;

/// <summary>
/// Settings of the line materials: a dashed line's texture repeats once per point of the line.
/// </summary>
public static class MaterialExtensions
{
    public static void SetRepeatCount(this Material material, int count)
    {
        var scale = material.mainTextureScale;
        scale.x = Mathf.Max(1, count);
        material.mainTextureScale = scale;
    }
}
