using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows an image from a URL in the Image of this object. The picture comes through
/// DownloadImageManager, which keeps it by URL; the Image stays hidden until it has arrived, and
/// only the last URL asked for is shown.
/// </summary>
public class LoadOnlineImageToCanvas : MonoBehaviour
{
    [SerializeField] private Image image;

    private string currentUrl;

    public void SetImage(string url)
    {
        currentUrl = url;
        if (string.IsNullOrEmpty(url))
        {
            return;
        }
        if (image)
        {
            image.enabled = false;
        }

        var manager = DownloadImageManager.Instance;
        if (manager == null)
        {
            Debug.LogWarning("LoadOnlineImageToCanvas: no DownloadImageManager");
            return;
        }
        manager.LoadImage(url, OnLoaded, url, CacheType.Temp);
    }

    private void OnLoaded(Sprite sprite, object[] parameters)
    {
        // parameters[0] is the URL this answer belongs to.
        if (sprite == null || image == null || (string)parameters[0] != currentUrl)
        {
            return;
        }
        image.sprite = sprite;
        image.enabled = true;
    }
}
