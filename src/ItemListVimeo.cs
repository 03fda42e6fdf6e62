/*
 * Scroll list item for a video thumbnail and title, with two ways to load. SetDataVimeo stores the
 * URL and sets the title, and a later awaited LoadThumbnail fills the sprite from the cache or
 * from a download kept in the temp cache. SetupVimeoItem instead starts a download at once and
 * reports completion through an optional callback.
 */
using System;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;

public class ItemListVimeo : UIScrollItemBase
{
    [SerializeField] Image Thumbnail;
    public Text VideoTitle;
    private string ThumbnailURL;

    public void SetDataVimeo(string thumbnailURL = "", string title = "")
    {
        ThumbnailURL = thumbnailURL;
        VideoTitle.text = title;
    }

    public async Task LoadThumbnail()
    {
        if (string.IsNullOrEmpty(ThumbnailURL))
        {
            return;
        }

        // Bridges the callback-based download so the caller can await it; the cache branch
        // finishes without awaiting.
        TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();

        if (DownloadImageManager.Instance.CheckURLCache(ThumbnailURL))
        {
            Thumbnail.sprite = DownloadImageManager.Instance.GetCacheSprite(ThumbnailURL);
            tcs.SetResult(true);
            return;
        }
        DownloadImageManager.Instance.LoadImage(ThumbnailURL, (imgSprite, _) => { Thumbnail.sprite = imgSprite; 
        tcs.SetResult(true);
        }, ImageAction.CROP, 320, 180, CacheType.Temp, ImageAction.ASYNC_LOADING);

        await tcs.Task;
    }

    public void SetupVimeoItem(string thumbnailURL = "", string title = "", Action callback = null)
    {
        Debug.Log(thumbnailURL);
        if (!string.IsNullOrEmpty(thumbnailURL))
        {
            // The callback runs only after a download, never when the URL is empty.
            DownloadImageManager.Instance.LoadImage(thumbnailURL, (imgSprite, _) => { Thumbnail.sprite = imgSprite; 
            callback?.Invoke();
            }, ImageAction.CROP,320, 180);
        }
        VideoTitle.text = title;
    }

    public Image imageThumbnail
    {
        get { return Thumbnail; }
    }
}
