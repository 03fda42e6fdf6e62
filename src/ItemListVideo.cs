/*
 * Scroll list item for a video that loads the thumbnail when a URL is given (otherwise the old one
 * stays), shows the title and overview separated by a blank line, and toggles the live marker.
 */
using UnityEngine;
using UnityEngine.UI;
public class ItemListVideo : UIScrollItemBase
{
    [SerializeField]
    Image VideoThumbnail;
    [SerializeField]
    Text VideoTitle;
    [SerializeField]
    GameObject LiveLogo;

    
    public void SetupVideoInfo(string title, string overview, string thumbnailURL, bool isLive)
    {
        if (!string.IsNullOrEmpty(thumbnailURL))
        {
            VideoThumbnail.GetComponent<LoadOnlineImageToCanvas>().SetImage(thumbnailURL);
        }
        VideoTitle.text = title + "\n\n" + overview;
        LiveLogo.SetActive(isLive);
    }
 
}
