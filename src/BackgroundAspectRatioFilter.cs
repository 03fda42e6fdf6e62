/*
 * Fits a background to the screen once in Awake, using the parent CanvasScaler's match setting and
 * this object's AspectRatioFitter. Width matching only enables the fitter; otherwise only screens
 * wider than the design ratio are changed.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(AspectRatioFitter))]
public class BackgroundAspectRatioFilter : MonoBehaviour
{
    [SerializeField]
    private Vector2 designResolution = new Vector2(2436, 1125);

    private CanvasScaler scaler;
    
    private void Awake()
    {
        scaler = GetComponentInParent<CanvasScaler>();
        UpdateScale();
    }

    private void UpdateScale()
    {
        AspectRatioFitter aspect = GetComponent<AspectRatioFitter>();
        if (scaler.matchWidthOrHeight == 0)
            aspect.enabled = true;
        else
        {
            float currentAspect = (float)Screen.width / (float)Screen.height;
            // Example: a 2.4 aspect exceeds 2436/1125 ≈ 2.17, so a reference height of 1125 gives
            // a centred rect 2700 wide.
            if (currentAspect > designResolution.x / designResolution.y)
            {
                aspect.aspectMode = AspectRatioFitter.AspectMode.WidthControlsHeight;
                RectTransform trans = GetComponent<RectTransform>();
                trans.anchorMin = Vector2.one / 2.0f;
                trans.anchorMax = Vector2.one / 2.0f;
                trans.sizeDelta = new Vector2(scaler.referenceResolution.y*currentAspect, trans.sizeDelta.y);
            }
        }
    }
}
