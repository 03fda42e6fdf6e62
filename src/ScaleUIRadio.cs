using UnityEngine;

public class ScaleUIRadio : MonoBehaviour
{
    private RectTransform parentRectTransform;
    private RectTransform thisRectTransform;
    public RectTransform MenuTransform;
    // Start is called before the first frame update
    void Start()
    {
        parentRectTransform = transform.parent.GetComponent<RectTransform>();
        thisRectTransform = GetComponent<RectTransform>();


        var newSize = parentRectTransform.rect;

        //Scale with width size;
        newSize.width = newSize.width - MenuTransform.sizeDelta.x;
        // Width becomes the parent width minus the menu width, e.g. 1080 - 280 = 800; height is
        // kept.
        thisRectTransform.sizeDelta = new Vector2(newSize.width, thisRectTransform.sizeDelta.y);

        //set position
        thisRectTransform.anchoredPosition = new Vector2(parentRectTransform.rect.width, thisRectTransform.anchoredPosition.y);
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
