/*
 * Downloads images by URL with UnityWebRequestTexture, turns each into a sprite, optionally crops
 * or square-crops it, and keeps the sprites in maps keyed by URL. A per-URL status lets a second
 * request for a URL that is already downloading poll until the first finishes and reuse its
 * sprite, instead of starting another download. The variadic parameters carry ImageAction and
 * CacheType flags plus crop sizes, and the callback gets the parameters back. The Clean methods
 * destroy stored sprites and drop their status entries, which also makes an in-flight download
 * discard its result. SafeCleanTemp also runs on low memory and spares sprites still shown by
 * scene Images or SpriteRenderers.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks;
using Networking;
using Unity.Networking;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

/// <summary>
/// Holds the callback type and the liveness check the manager runs before each callback call.
/// </summary>
public class DownloadImageCallback
{
    /// <summary>
    /// Gets the sprite, or null when the download failed or produced no texture, along with the
    /// parameters array the load call received.
    /// </summary>
    public delegate void DownloadComplete(Sprite tex, object[] @params);

    /// <summary>
    /// Returns false for a null delegate, or for one whose target is a UnityEngine.Object that has
    /// already been destroyed, because Unity's overloaded == reports destroyed objects as null; a
    /// static method has no target and passes.
    /// </summary>
    public static bool ValidateTargetOfCallback(System.Delegate callback)
    {
        // https://forum.unity.com/threads/missingreferenceexception-when-delegate-is-null.1031919/
        if (callback == null)
        {
            Debug.LogWarning("Validation: callback has been destroyed.");
            return false;
        }

        var target = callback.Target;
        if (target is Object && (Object)target == null)
        {
            Debug.LogWarning("Validation: target callback has been destroyed.");
            return false;
        }

        return true;
    }
}

public class DownloadImageManager : SingletonMonoBehaviour<DownloadImageManager>
{
    /// <summary>
    /// Sprite per URL, written by downloads, Cache and DownloadImageCourse; waiters and IsCached
    /// read it, and the Clean methods destroy and remove its entries.
    /// </summary>
    Dictionary<string, Sprite> imageTextures = new Dictionary<string, Sprite>();
    /// <summary>
    /// Second URL-to-sprite map, filled only by cached downloads and read by the LoadImage fast
    /// path; no method here removes entries, but a sprite destroyed through imageTextures then
    /// compares equal to null here.
    /// </summary>
    Dictionary<string, Sprite> imageTexturesCached = new Dictionary<string, Sprite>();
    /// <summary>
    /// Download state per URL: Downloading holds back duplicate requests, Succeeded lets waiters
    /// take the sprite, and a missing key makes a finishing download drop its result.
    /// </summary>
    Dictionary<string, DownloadStatus> imageDownloadStatus = new Dictionary<string, DownloadStatus>();
    /// <summary>
    /// URLs downloaded with CacheType.Temp, the set that CleanTemp and SafeCleanTemp work on; a URL
    /// downloaded twice this way is listed twice.
    /// </summary>
    List<string> imageTemp = new List<string>();

    void Start()
    {
        // Frees unused temporary sprites when the OS reports low memory.
        Application.lowMemory += delegate ()
        {
            Debug.Log("low memory");
            SafeCleanTemp();
        };
        // Disposes every background download still known to BackgroundDownload at startup.
        foreach (BackgroundDownload download in BackgroundDownload.backgroundDownloads)
        {
            download.Dispose();
        }
    }

    #region Download Image

    /// <summary>
    /// Never serves from the temp cache and ignores CacheType.None when deciding to wait, so it
    /// joins any in-flight download of the same URL; otherwise it marks the URL Downloading and
    /// fetches it, and the result is still stored unless the parameters contain CacheType.None.
    /// </summary>
    public void LoadImageNoCache(string url, DownloadImageCallback.DownloadComplete callback, params object[] parameters)
    {
        if (imageDownloadStatus.ContainsKey(url) && imageDownloadStatus[url] == DownloadStatus.Downloading)
        {
            StartCoroutine(WaitForDownloadImage(url, callback, parameters));
        }
        else
        {
            try
            {
                imageDownloadStatus[url] = DownloadStatus.Downloading;
                var request = UnityWebRequestTexture.GetTexture(url);
                StartCoroutine(DownloadImage(url, request, callback, parameters));
            }
            catch (System.Exception ex)
            {
                Debug.LogError("@@@@@ Load image: " + ex.Message);
            }
        }
    }

    public void LoadImage(string url, DownloadImageCallback.DownloadComplete callback, params object[] parameters)
    {
        // Fast path: only URLs downloaded as CacheType.Temp whose cached sprite is still alive are
        // answered at once, synchronously, without a coroutine.
        if (imageTemp.Contains(url) && imageTexturesCached.ContainsKey(url) &&
            imageTexturesCached[url] != null)
        {
            if (DownloadImageCallback.ValidateTargetOfCallback(callback))
            {
                callback(imageTexturesCached[url], parameters);
            }
            return;
        }
        // Any CacheType.None in the parameters turns caching off, whatever other CacheType values
        // appear.
        bool isCache = true;
        foreach (var item in parameters)
        {
            if (item is CacheType)
            {
                CacheType value = (CacheType)item;
                if (value == CacheType.None)
                {
                    isCache = false;
                }
            }
        }

        // Only cache-enabled loads wait for an in-flight download; a no-cache load always fetches
        // its own copy.
        if ((imageDownloadStatus.ContainsKey(url) && imageDownloadStatus[url] == DownloadStatus.Downloading) && (isCache))
        {
            StartCoroutine(WaitForDownloadImage(url, callback, parameters));
        }
        else
        {
            try
            {
                // A no-cache download fills no cache, so nothing waits on it.
                if (isCache)
                    imageDownloadStatus[url] = DownloadStatus.Downloading;
                else if (!imageDownloadStatus.ContainsKey(url))
                    imageDownloadStatus[url] = DownloadStatus.Notyet;
                var request = UnityWebRequestTexture.GetTexture(url);
                StartCoroutine(DownloadImage(url, request, callback, parameters));
            }
            catch (System.Exception ex)
            {
                Debug.LogError("@@@@@ Load image: " + ex.Message);
            }
        }
    }

    /// <summary>
    /// Same test as the LoadImage fast path: true only for Temp-marked URLs whose cached sprite is
    /// still alive.
    /// </summary>
    public bool CheckURLCache(string url)
    {
        return imageTemp.Contains(url) && imageTexturesCached.ContainsKey(url) &&
            imageTexturesCached[url] != null;
    }

    /// <summary>
    /// Uses the dictionary indexer, which throws KeyNotFoundException for a URL that was never
    /// cached, so CheckURLCache is the test to run first.
    /// </summary>
    public Sprite GetCacheSprite(string url)
    {
        return imageTexturesCached[url];
    }

    /// <summary>
    /// Lets a second caller share a download already in flight by polling the status map until the
    /// URL leaves Downloading.
    /// </summary>
    private System.Collections.IEnumerator WaitForDownloadImage(string url, DownloadImageCallback.DownloadComplete callback, params object[] parameters)
    {
        while (imageDownloadStatus.ContainsKey(url) && imageDownloadStatus[url] == DownloadStatus.Downloading)
        {
            // Checks every 0.1 s; removing the status entry through a Clean method also ends the
            // wait.
            yield return new WaitForSeconds(0.1f);
        }

        // Only a Succeeded download with a live sprite reaches the waiter; after Failed or Notyet,
        // or a cleaned entry, this caller gets no callback at all.
        if (imageDownloadStatus.ContainsKey(url) && imageDownloadStatus[url] == DownloadStatus.Succeeded &&
            imageTextures.ContainsKey(url) && imageTextures[url] != null)
        {
            if (DownloadImageCallback.ValidateTargetOfCallback(callback))
            {
                callback(imageTextures[url], parameters);
            }
        }
    }

    /// <summary>
    /// Sends the request, applies any crop named in the parameters, records Temp membership and,
    /// when caching, the sprite and Succeeded status, then calls back; IsContainingAction scans the
    /// same parameters for one ImageAction.
    /// </summary>
    private System.Collections.IEnumerator DownloadImage(string url, UnityWebRequest request, DownloadImageCallback.DownloadComplete callback, params object[] parameters)
    {
        var paramerTemp = parameters;

        bool IsContainingAction(ImageAction command)
        {
            foreach (var item in paramerTemp)
            {
                if (item is ImageAction)
                {
                    ImageAction value = (ImageAction)item;
                    if (command == value)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        yield return request.SendWebRequest();

        // A Clean call during the download removes this key, so the result is dropped and no
        // callback runs; the no-cache branch of LoadImage creates a Notyet entry so that this
        // check still passes.
        if (imageDownloadStatus.ContainsKey(url))
        {
            Sprite spriteNew = null;
            // Network or HTTP errors set Failed and give the caller a null sprite; waiters for
            // this URL then stop without a callback.
            if (request.error != null)
            {
                imageDownloadStatus[url] = DownloadStatus.Failed;
                if (DownloadImageCallback.ValidateTargetOfCallback(callback))
                {
                    callback(null, paramerTemp);
                }

            }
            else
            {
                var texColor32 = ((DownloadHandlerTexture)request.downloadHandler).texture;
                Texture2D reusltTex = null;
                request.Dispose();
                // A missing texture sets Notyet rather than Failed and returns a null sprite to
                // the caller.
                if (texColor32 == null)
                {
                    imageDownloadStatus[url] = DownloadStatus.Notyet;
                    Destroy(texColor32);

                    if (DownloadImageCallback.ValidateTargetOfCallback(callback))
                    {
                        callback(null, paramerTemp);
                    }
                    yield break;
                }

                byte[] _texture = null;
                bool isThread = false;
                Color32[] texColor32Task = null;

                texColor32Task = texColor32.GetPixels32();
                var texWidth = texColor32.width;
                var texHeight = texColor32.height;
                Task task = null;
                // With ASYNC_LOADING the pixels are copied and the source texture is destroyed
                // right away, so the sprite has to come from the reusltTex that a crop action
                // creates below.
                isThread = IsContainingAction(ImageAction.ASYNC_LOADING);
                if (isThread)
                {
                    texColor32Task = texColor32.GetPixels32();

                    DestroyImmediate(texColor32);
                }

                foreach (var item in paramerTemp)
                {
                    if (item is ImageAction)
                    {
                        ImageAction action = (ImageAction)item;
                        switch (action)
                        {
                            // CROP resamples and crops to the width and height boxed as int at
                            // parameters[1] and [2]; for example {ImageAction.CROP, 256, 128}
                            // yields a 256x128 texture.
                            case ImageAction.CROP:
                                if (isThread)
                                {
                                    reusltTex = new Texture2D((int)paramerTemp[1], (int)paramerTemp[2]);
                                    // The resample runs on a worker thread using only the pixel
                                    // array and the sizes, because Unity objects can't be touched
                                    // off the main thread; the result texture was created above on
                                    // the main thread.
                                    task = Task.Run(() =>
                                     {
                                         texColor32Task = TextureTools.ResampleAndCrop(texColor32Task, texWidth, texHeight, (int)paramerTemp[1], (int)paramerTemp[2]);
                                     });
                                }
                                else
                                {
                                    reusltTex = TextureTools.ResampleAndCrop(texColor32, (int)paramerTemp[1], (int)paramerTemp[2]);
                                    DestroyImmediate(texColor32);
                                }
                                break;
                            case ImageAction.SQUARECROP:
                                // Crops to the shorter side; for example, an 800x600 download
                                // becomes 600x600.
                                int size = System.Math.Min(texHeight, texWidth);
                                if (isThread)
                                {
                                    reusltTex = new Texture2D(size, size);

                                    task = Task.Run(() =>
                                    {
                                        texColor32Task = TextureTools.ResampleAndCrop(texColor32Task, texWidth, texHeight, size, size);
                                    });
                                }
                                else
                                {
                                    reusltTex = TextureTools.ResampleAndCrop(texColor32, size, size);
                                    DestroyImmediate(texColor32);
                                }
                                break;
                        }
                    }
                    if (item is CacheType)
                    {
                        CacheType value = (CacheType)item;
                        // Temp marks the URL for CleanTemp and SafeCleanTemp and enables the
                        // LoadImage fast path; it is recorded even when caching is off.
                        if (value == CacheType.Temp)
                        {
                            imageTemp.Add(url);
                        }
                    }
                }
                if (isThread)
                {
                    // Blocks the main thread until the worker finishes; the pixels are then copied
                    // in, and Apply uploads them to the GPU.
                    Task.WaitAll(task);
                    Debug.Log("Download Image: " + url);
                    reusltTex.SetPixels32(texColor32Task);
                    texColor32Task = null;
                    reusltTex.Apply();
                }
                // Without a crop action the downloaded texture itself backs the sprite.
                Sprite resultTexSprite = SpriteFromTexture2D(reusltTex != null ? reusltTex : texColor32);

                bool isCache = true;
                foreach (var item in paramerTemp)
                {
                    if (item is CacheType)
                    {
                        CacheType value = (CacheType)item;
                        if (value == CacheType.None)
                        {
                            isCache = false;
                        }
                    }
                }

                // The same sprite goes into both maps, so destroying it through one makes the
                // other entry compare equal to null; with caching off the status is left as it
                // was.
                if (isCache)
                {
                    imageTextures[url] = resultTexSprite;
                    imageTexturesCached[url] = resultTexSprite;
                    imageDownloadStatus[url] = DownloadStatus.Succeeded;
                }

                if (DownloadImageCallback.ValidateTargetOfCallback(callback))
                {
                    callback(resultTexSprite, paramerTemp);
                }

            }
        }
    }

    /// <summary>
    /// Awaitable download that skips cropping, Temp handling and parameters; it stores the sprite
    /// in imageTextures and marks it Succeeded, so IsCached and waiters see it but the LoadImage
    /// fast path, which reads imageTexturesCached, does not.
    /// </summary>
    public async UniTask<Sprite> DownloadImageCourse(string url)
    {
        var request = UnityWebRequestTexture.GetTexture(url);
        await request.SendWebRequest();

        var texColor32 = ((DownloadHandlerTexture)request.downloadHandler).texture;
        request.Dispose();

        if (texColor32 == null)
        {
            imageDownloadStatus[url] = DownloadStatus.Notyet;
            Destroy(texColor32);
            return null;
        }

        Debug.Log("Download Image: " + url);
        Sprite resultTexSprite = SpriteFromTexture2D(texColor32);

        imageTextures[url] = resultTexSprite;
        imageDownloadStatus[url] = DownloadStatus.Succeeded;

        return resultTexSprite;
    }

    #endregion

    #region Image Processing

    /// <summary>
    /// Uses the whole texture, a centred pivot and 100 pixels per unit, so a 512x256 texture
    /// becomes a 5.12 by 2.56 unit sprite.
    /// </summary>
    Sprite SpriteFromTexture2D(Texture2D texture)
    {
        return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f), 100.0f);
    }

    #endregion

    #region Clean

    /// <summary>
    /// Destroys every stored sprite and clears imageTextures and all statuses, which also ends
    /// every waiter and makes in-flight downloads drop their results; imageTexturesCached and
    /// imageTemp are left as they are.
    /// </summary>
    public void CleanAll()
    {
        foreach (var item in imageTextures)
        {
            if (item.Value != null)
            {
                Destroy(item.Value);
            }
        }

        imageTextures.Clear();
        imageDownloadStatus.Clear();
    }

    /// <summary>
    /// Same as CleanAll for one URL; a URL that was never loaded is fine, because Remove on a
    /// missing key just returns false.
    /// </summary>
    public void Clean(string url)
    {
        if (imageTextures.ContainsKey(url) && imageTextures[url] != null)
        {
            Destroy(imageTextures[url]);
        }

        imageTextures.Remove(url);
        imageDownloadStatus.Remove(url);
    }

    /// <summary>
    /// Destroys every Temp sprite whether or not it is still on screen, then empties imageTemp.
    /// </summary>
    public void CleanTemp()
    {
        foreach (var item in imageTemp)
        {
            if (imageTextures.ContainsKey(item) && imageTextures[item] != null)
            {
                Destroy(imageTextures[item]);
            }

            imageTextures.Remove(item);
            imageDownloadStatus.Remove(item);
        }

        imageTemp.Clear();

        // Lets Unity free textures and other assets that nothing references any more.
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Like CleanTemp, but keeps sprites assigned to an active Image or SpriteRenderer and leaves
    /// imageTemp unchanged, so spared URLs are checked again on the next call.
    /// </summary>
    public void SafeCleanTemp()
    {
        // 獲取場景中所有重要的 UI.Image() 和 SpriteRenderer
        Image[] images = FindObjectsOfType<Image>();
        SpriteRenderer[] spriteRenderers = FindObjectsOfType<SpriteRenderer>();

        // 確認 Sprite 是否正在被使用的函數
        bool IsSpriteUsed(Sprite targetSprite)
        {
            foreach (var image in images)
            {
                if (image.sprite == targetSprite) return true;
            }
            foreach (var spriteRenderer in spriteRenderers)
            {
                if (spriteRenderer.sprite == targetSprite) return true;
            }
            return false;
        }

        // 檢查並清理未被使用的 Sprite
        foreach (var item in imageTemp)
        {
            // Each temp URL costs a scan over all found components; a removed URL stays in
            // imageTemp, but its destroyed sprite in imageTexturesCached compares equal to null,
            // so LoadImage downloads it again.
            if (imageTextures.ContainsKey(item) && imageTextures[item] != null && !IsSpriteUsed(imageTextures[item]))
            {
                Destroy(imageTextures[item]);
                imageTextures.Remove(item);
                imageDownloadStatus.Remove(item);
            }
        }

        Resources.UnloadUnusedAssets();
    }
    #endregion

    #region Use Cache Image

    /// <summary>
    /// Registers a sprite obtained elsewhere as a finished download, so IsCached and waiting loads
    /// use it; imageTexturesCached is untouched, so the LoadImage fast path ignores it.
    /// </summary>
    public void Cache(string url, Sprite tex)
    {
        imageTextures[url] = tex;
        imageDownloadStatus[url] = DownloadStatus.Succeeded;
    }

    /// <summary>
    /// Checks imageTextures and Succeeded status, unlike CheckURLCache, which needs Temp membership
    /// and an imageTexturesCached entry.
    /// </summary>
    public bool IsCached(string url)
    {
        return imageTextures.ContainsKey(url) && imageDownloadStatus.ContainsKey(url) && imageTextures[url] != null &&
            imageDownloadStatus[url] == DownloadStatus.Succeeded;
    }
    #endregion

}
