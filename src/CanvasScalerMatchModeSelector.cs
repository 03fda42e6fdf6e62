/*
 * Sets the CanvasScaler to match width or height once at Awake by comparing the reference aspect
 * ratio with the screen's, and turns the optional AspectRatioFitter on only in the height-matching
 * case.
 */
using UnityEngine;
using UnityEngine.UI;

public class CanvasScalerMatchModeSelector : MonoBehaviour
{
    [SerializeField] CanvasScaler scaler;
    [SerializeField] AspectRatioFitter _aspectRatioFitter;

    void Awake()
    {
        UpdateMathWidthOrHeight();
    }

    void UpdateMathWidthOrHeight()
    {
        float targetAspectRatio = scaler.referenceResolution.x / scaler.referenceResolution.y;
        float screenAspectRatio = (float)Screen.width / Screen.height;
        // Example: a 1080x1920 reference (0.5625) on a 1170x2532 screen (about 0.462) is narrower
        // than the reference, so the scaler matches width. Later resolution changes are not
        // rechecked.
        if (targetAspectRatio > screenAspectRatio)
        {
            scaler.matchWidthOrHeight = 0.0f;
            if (_aspectRatioFitter)
            {
                _aspectRatioFitter.enabled = false;
            }
        }
        else
        {
            scaler.matchWidthOrHeight = 1.0f;
            if (_aspectRatioFitter)
            {
                _aspectRatioFitter.enabled = true;
            }
        }
    }
}
