/*
 * Shows an event image from a URL in a list row and marks selection by showing or hiding the
 * Selected object.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIItemListEventImage : UIScrollItemBase
{
    [SerializeField]
    private LoadOnlineImageToCanvas EventImage;
    [SerializeField]
    private GameObject Selected;

    public void SetButton(string imageUrl)
    {
        EventImage.SetImage(imageUrl);
    }

    public override void UnSelect()
    {
        Selected.SetActive(false);
    }

    public override void Select()
    {
        Selected.SetActive(true);
    }
}
