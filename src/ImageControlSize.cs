/*
 * Sizes this RectTransform to fit its parent while keeping its own width-to-height ratio. The
 * ratio is read from the current size when Start runs.
 */
using UnityEngine;

public class ImageControlSize : MonoBehaviour
{
    public float aspectRatio = 1;
    private RectTransform parentRectTransform;
    private RectTransform thisRectTransform;

    // Start is called before the first frame update
    void Start()
    {
        parentRectTransform = transform.parent.GetComponent<RectTransform>();
        thisRectTransform = GetComponent<RectTransform>();

        SetMaskScale();
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void SetMaskScale()
    {
        // The ratio is recomputed on each call, which overwrites any value set on the field. A
        // zero height gives an infinite or NaN ratio.
        aspectRatio =  thisRectTransform.sizeDelta.x / thisRectTransform.sizeDelta.y;

        var newSizeDelta = new Vector2(parentRectTransform.rect.width, parentRectTransform.rect.height);

        float heightDif = thisRectTransform.rect.height - parentRectTransform.rect.height;
        float widthDif = thisRectTransform.rect.width - parentRectTransform.rect.width;

        // Whichever dimension overshoots the parent more, or either on a tie, is the one derived.
        // For example, a parent of 200x100 and this of 400x400 give heightDif 300 and widthDif
        // 200. Width then pins to 200, and height becomes 200 / 1 = 200.
        if (heightDif >= widthDif)
        {
            newSizeDelta.y = newSizeDelta.x / aspectRatio;

            thisRectTransform.sizeDelta = newSizeDelta;
        }
        else
        {
            newSizeDelta.x = newSizeDelta.y * aspectRatio;
            thisRectTransform.sizeDelta = newSizeDelta;
        }
       
    }
}
