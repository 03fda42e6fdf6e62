using UnityEngine;
using UnityEngine.UI;

public static class RawImageExtensions
{
    /// <summary>
    /// Sizes the image to the largest box with its texture's aspect that fits in its parent, less padding on every
    /// side. Without a texture or a parent rect the size stays as it is. Returns the size.
    /// </summary>
    public static Vector2 SizeToParent(this RawImage image, float padding = 0)
    {
        var rectTransform = image.rectTransform;
        var parent = rectTransform.parent as RectTransform;
        if (image.texture == null || parent == null)
        {
            return rectTransform.rect.size;
        }

        float width = Mathf.Max(0, parent.rect.width - padding * 2);
        float height = Mathf.Max(0, parent.rect.height - padding * 2);
        float ratio = (float)image.texture.width / image.texture.height;
        if (width / ratio > height)
        {
            width = height * ratio;
        }
        else
        {
            height = width / ratio;
        }

        rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
        rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
        return new Vector2(width, height);
    }
}
