/*
 * Every frame, copies FollowChild's width and/or height into this object's RectTransform
 * sizeDelta. It does nothing until Start has cached that RectTransform, or while FollowChild is
 * unset.
 */
using UnityEngine;

public class RectransformSizeFitter : MonoBehaviour
{
    [SerializeField] private bool FollowHeight;
    [SerializeField] private bool FollowWidth;
    [SerializeField] private RectTransform FollowChild;

    private RectTransform Parent;


    // Use this for initialization
    void Start()
    {
        Parent = this.gameObject.GetComponent<RectTransform>();
    }


    // Update is called once per frame
    void Update()
    {
        if (Parent == null)
        {
            return;
        }
        if (FollowChild == null)
        {
            return;
        }

        // An axis that is not followed reuses its current value, so writing it back leaves it
        // unchanged.
        float i_Width = FollowWidth ? FollowChild.sizeDelta.x : Parent.sizeDelta.x;
        float i_Height = FollowHeight ? FollowChild.sizeDelta.y : Parent.sizeDelta.y;

        Parent.sizeDelta = new Vector2(i_Width, i_Height);
    }
}
