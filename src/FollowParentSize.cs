using UnityEngine;

public class FollowParentSize : MonoBehaviour
{
    private RectTransform parentRectTransform;
    private RectTransform thisRectTransform;
    public float ratio =1;
    
    // Start is called before the first frame update
    void Start()
    {
        parentRectTransform = transform.parent.GetComponent<RectTransform>();
        thisRectTransform = GetComponent<RectTransform>();

        var newPos = parentRectTransform.sizeDelta;

        // Height follows the parent's width over ratio, e.g. width 300 with ratio 1.5 gives 200;
        // this runs only at Start.
        newPos.y = newPos.x / ratio;

         thisRectTransform.sizeDelta = newPos;
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
