/*
 * Scales an image to a target size and crops the centre, so the result keeps the target aspect
 * ratio without stretching. Both overloads compare aspect ratios to choose which axis to crop.
 * They then derive a scale factor and a source offset, map each output pixel back to a source
 * pixel and blend it with its next-column, next-row and diagonal neighbours. One overload uses a
 * Texture2D through GetPixel and SetPixel; the other takes a flat row-major Color32 array and
 * returns a new one.
 */
using UnityEngine;

/// <summary>
/// 아마 리사이징 맡은 스크립트인듯
/// </summary>
public class TextureTools : MonoBehaviour
{
    public static Texture2D ResampleAndCrop(Texture2D source, int targetWidth, int targetHeight)
    {
        int sourceWidth = source.width;
        int sourceHeight = source.height;
        float sourceAspect = (float)sourceWidth / (float)sourceHeight;
        float targetAspect = (float)targetWidth / (float)targetHeight;
        int xOffset = 0;
        int yOffset = 0;
        float factor = 1;
        // A wider source is fitted to the target height and trimmed equally on left and right. For
        // example, a 400x200 source scaled to 100x100 gives factor 0.5 and xOffset 100, so output
        // column x reads source column 100 + 2x.
        if (sourceAspect > targetAspect)
        { // crop width
            factor = (float)targetHeight / (float)sourceHeight;
            xOffset = Mathf.RoundToInt((sourceWidth - sourceHeight * targetAspect) * 0.5f);
        }
        else
        { // crop height
            factor = (float)targetWidth / (float)sourceWidth;
            yOffset = Mathf.RoundToInt((sourceHeight - sourceWidth / targetAspect) * 0.5f);
        }
        Texture2D result = new Texture2D(targetWidth, targetHeight);
        for (int y = 0; y < targetHeight; y++)
        {
            for (int x = 0; x < targetWidth; x++)
            {
                // Dividing by factor maps output coordinates back into source space. The cast
                // truncates, and Clamp keeps the result from indexing past the last column or row.
                var targetX = Mathf.Clamp((int)(xOffset + x / factor), 0, sourceWidth - 1);
                var targetY = Mathf.Clamp((int)(yOffset + y / factor), 0, sourceHeight - 1);
                float u = Mathf.Repeat((float)targetX / sourceWidth, 1f);
                float v = Mathf.Repeat((float)targetY / sourceHeight, 1f);
                Color32 xy = source.GetPixel(targetX, targetY);
                // Neighbour coordinates are capped at the last column and row, so edge pixels
                // blend with themselves.
                Color32 Xy = source.GetPixel(Mathf.Min(targetX + 1, sourceWidth - 1), targetY);
                Color32 xY = source.GetPixel(targetX, Mathf.Min(targetY + 1, sourceHeight - 1));
                Color32 XY = source.GetPixel(Mathf.Min(targetX + 1, sourceWidth - 1), Mathf.Min(targetY + 1, sourceHeight - 1));
                result.SetPixel(x, y, Color32.Lerp(Color32.Lerp(xy, Xy, u), Color32.Lerp(xY, XY, u), v));
            }
        }
        // Apply commits the SetPixel writes so they are uploaded to the GPU; without it they are
        // not shown.
        result.Apply();
        return result;
    }
    /// <summary>
    /// Expects sourcePixels in row-major order (index y * sourceWidth + x) with at least
    /// sourceWidth * sourceHeight entries.
    /// </summary>
    public static Color32[] ResampleAndCrop(Color32[] sourcePixels, int sourceWidth, int sourceHeight, int targetWidth, int targetHeight)
    {
        float sourceAspect = (float)sourceWidth / sourceHeight;
        float targetAspect = (float)targetWidth / targetHeight;
        int xOffset = 0;
        int yOffset = 0;
        float factor = 1;
        if (sourceAspect > targetAspect)
        { // crop width
            factor = (float)targetHeight / sourceHeight;
            xOffset = Mathf.RoundToInt((sourceWidth - sourceHeight * targetAspect) * 0.5f);
        }
        else
        { // crop height
            factor = (float)targetWidth / sourceWidth;
            yOffset = Mathf.RoundToInt((sourceHeight - sourceWidth / targetAspect) * 0.5f);
        }
        Color32[] result = new Color32[targetWidth * targetHeight];
        for (int y = 0; y < targetHeight; y++)
        {
            for (int x = 0; x < targetWidth; x++)
            {
                var targetX = Mathf.Clamp((int)(xOffset + x / factor), 0, sourceWidth - 1);
                var targetY = Mathf.Clamp((int)(yOffset + y / factor), 0, sourceHeight - 1);
                int sourceIndex = targetY * sourceWidth + targetX;
                float u = Mathf.Repeat((float)targetX / sourceWidth, 1f);
                float v = Mathf.Repeat((float)targetY / sourceHeight, 1f);
                Color32 xy = sourcePixels[sourceIndex];
                // Each neighbour index is capped at the array's last element, so the last row and
                // the final pixel never read past the end.
                Color32 Xy = sourcePixels[Mathf.Min(targetY * sourceWidth + targetX + 1, sourcePixels.Length - 1)];
                Color32 xY = sourcePixels[Mathf.Min((targetY + 1) * sourceWidth + targetX, sourcePixels.Length - 1)];
                Color32 XY = sourcePixels[Mathf.Min((targetY + 1) * sourceWidth + targetX + 1, sourcePixels.Length - 1)];
                result[y * targetWidth + x] = Color32.Lerp(Color32.Lerp(xy, Xy, u), Color32.Lerp(xY, XY, u), v);
            }
        }
        return result;
    }
}
