/*
 * Lets the user pick an image file, rejects files over 5 MB with a popup, and hands the accepted
 * path to a one-shot callback. CallImagePicker stores the callback and opens a SimpleFileBrowser
 * dialog, whose result arrives in OnSuccess. Native picker plugin events and the NativeGallery
 * route arrive in OnImageLoad instead. Both routes record filePathNotSave, set choosen and clear
 * the callback after one call. Static helpers load JPEG bytes into a texture and rotate it by its
 * EXIF orientation.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using RBLib.ExtensionMethods;
using SimpleFileBrowser;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Zenject;


public class ImagePicker : MonoBehaviour
{
    private bool nowSave = true;
    public string filePath;
    public string filePathNotSave;
    public Image imgLogo;
    public Image previewLogo;
    public bool choosen;

    private Action<string> _onImageLoad;
    
    [Inject]
    private readonly RemoteResourceResolver remoteResourceResolver;
    void Start()
    {
    }

    /// <summary>
    /// Static plugin events are subscribed here and removed in OnDisable, so a disabled picker is
    /// not called back. Each icon subscription copies non-null avatar preview icons into its image.
    /// </summary>
    private void OnEnable()
    {
        PickerEventListener.onImageLoad += OnImageLoad;
        PickerEventListener.onImageSelect += OnImageSelect;
        PickerEventListener.onError += OnError;
        PickerEventListener.onCancel += OnCancel;
        
        remoteResourceResolver.AvatarPreviewIconProperty.Subscribe(icon =>
        {
            if(icon != null && imgLogo != null)
                imgLogo.sprite = icon;
        });
        
        remoteResourceResolver.AvatarPreviewIconProperty.Subscribe(icon =>
        {
            if(icon != null && previewLogo != null)
                previewLogo.sprite = icon;
        });
    }

    private void OnDisable()
    {
        PickerEventListener.onImageLoad -= OnImageLoad;
        PickerEventListener.onImageSelect -= OnImageSelect;
        PickerEventListener.onError -= OnError;
        PickerEventListener.onCancel -= OnCancel;
        
        remoteResourceResolver.Dispose();
    }

    /// <summary>
    /// Only one callback is held; a second call before the first completes replaces it.
    /// </summary>
    public void CallImagePicker(bool save = true, Action<string> onImageLoad = null)
    {
        _onImageLoad = onImageLoad;
        nowSave = save;
        LoadFile();
    }

    public void GetThumbnailFromFile(string path)
    {
        Debug.LogError("UploadThumbnail: " + path);
        CheckImageSize(path);
    }

    /// <summary>
    /// Returns false for a null or empty path, or for a file over 5 MB. iOS and Mac count a
    /// megabyte as 10^6 bytes and other platforms as 1024^2. So 5,200,000 bytes is 5.2 and rejected
    /// on iOS, but about 4.96 and accepted elsewhere.
    /// </summary>
    private bool CheckImageSize(string path)
    {
        if (!string.IsNullOrEmpty(path))
        {
            byte[] imageBytes = System.IO.File.ReadAllBytes(path);
            bool isBig = false; 
            if (RuntimeData.RuntimePlatform == Platforms.iOS || RuntimeData.RuntimePlatform == Platforms.Mac)
            {
                float mb = ((float)imageBytes.Length) / ((float)Math.Pow(10, 6));
                isBig = mb > 5;
            }
            else
            {
                float mb = ((float)imageBytes.Length) / ((float)Math.Pow(1024, 2));
                isBig = mb > 5;
            }
            if(isBig)
            {
                Debug.Log("Is BIG");
                return false;
            }
            return true;
        }

        return false;
    }

    private void ThumbnailSizeWarningPopup()
    {
        UIPopupManager.CreatePopup<UIPopupBase>("5MB未満のファイルしかアップロードできません。",
            null).SetTitle("エラー");
    }

    private void OnImageSelect(string imgPath, ImageAndVideoPicker.ImageOrientation imgOrientation)
    {
        Debug.Log("Image Select Location : " + imgPath);
    }
    private void OnImageLoad(string imgPath, Texture2D tex, ImageAndVideoPicker.ImageOrientation imgOrientation)
    {
        OnImageLoad(imgPath);
    }


    /// <summary>
    /// An empty path skips the size check, so it is still stored and passed to the callback.
    /// </summary>
    private void OnImageLoad(string imgPath)
    {
        Debug.Log("Image Location : " + imgPath);
        if (!string.IsNullOrEmpty(imgPath))
        {
            if (!CheckImageSize(imgPath))
            {
                ThumbnailSizeWarningPopup();
                return;
            }
        }
        filePathNotSave = imgPath;
        
        choosen = true;
        if (_onImageLoad != null)
        {
            _onImageLoad.Invoke(imgPath);
            _onImageLoad = null;
        }
    }

    private void OnError(string errorMsg)
    {
        Debug.Log("Error : " + errorMsg);
    }
    private void OnCancel()
    {
        Debug.Log("Cancel by user");
    }


    #region Native Plugin

    void LoadFileMobileAndroid()
    {
    }

    void LoadFileMobileIOS()
    {
    }

    #endregion

    private void PickImage()
    {
        // Opens the gallery filtered to image MIME types and sends the chosen path through the
        // same size check and callback as the other routes.
        NativeGallery.Permission permission = NativeGallery.GetImageFromGallery((path) =>
            {
                Debug.Log("Image path: " + path);
                OnImageLoad(path);
            }, "",
            "image/*"
        );
        Debug.Log("Permission result: " + permission);
    }
    /// <summary>
    /// Only the first path is used; LoadFile opens the dialog with multi-selection turned off.
    /// </summary>
    private void OnSuccess(string[] paths)
    {
        string path = paths[0];
        if( !CheckImageSize(path))
        {
            ThumbnailSizeWarningPopup();
            return;
        }
        if (path == null)
        {
            Debug.Log("Cancel");
        }
        else
        {
            Debug.Log("Picker file : " + filePath);
            choosen = true;
            
            filePathNotSave = path;
            if (_onImageLoad != null)
            {
                _onImageLoad.Invoke(path);
                _onImageLoad = null;
            }
        }
    }

    private void OnCancelSimple()
    {
    }

    void LoadFile()
    {
        // Limits the browser to .jpg, .png and .jpeg; the false first argument hides the all-files
        // filter.
        FileBrowser.SetFilters(false, new FileBrowser.Filter("Images", ".jpg", ".png", ".jpeg"));
        FileBrowser.ShowLoadDialog(OnSuccess, OnCancel, FileBrowser.PickMode.Files, false, null, null, "Load", "Select");
    }
    public void SetImageLocal(string url = null)
    {
        // Starts the coroutine by its string name, passing url, or filePath when url is null.
        StartCoroutine("LoadImageURL", url != null ? url : filePath);
    }
    
    /// <summary>
    /// BottomRight is handled as a half turn (two clockwise rotations), TopRight as one clockwise
    /// turn and BottomLeft as one counterclockwise turn; other orientations keep the texture as
    /// loaded.
    /// </summary>
    public static Texture2D LoadTextureCorrectRotation(byte[] bytes)
    {
        var imageInfo = ExifLib.ExifReader.ReadJpeg(bytes, "Avatar");
        var loadedTexture = new Texture2D(8, 8);
        loadedTexture.LoadImage(bytes); //..this will auto-resize the texture dimensions.

        //..fix rotation
        var orientation = imageInfo.Orientation;
        Debug.Log(string.Format("Orientation {0}", orientation));
        switch (orientation)
        {
            case ExifLib.ExifOrientation.BottomRight:
                loadedTexture = RotateTexture(loadedTexture, true);
                loadedTexture = RotateTexture(loadedTexture, true);
                break;
            case ExifLib.ExifOrientation.TopRight:
                loadedTexture = RotateTexture(loadedTexture, true);
                break;
            case ExifLib.ExifOrientation.BottomLeft:
                loadedTexture = RotateTexture(loadedTexture, false);
                break;
            case ExifLib.ExifOrientation.TopLeft:
                break;
            case ExifLib.ExifOrientation.Undefined:
                break;
        }
        return loadedTexture;
    }

    /// <summary>
    /// Produces an h by w texture. With clockwise false, pixel (i, j) goes to row i, column h-1-j:
    /// a quarter turn counterclockwise in Unity's bottom-up pixel order. With clockwise true, the
    /// source is first read back to front, a half turn, which gives a quarter turn clockwise
    /// overall. Example: w 2, h 3, pixel (0, 0) lands at index 2.
    /// </summary>
    public static Texture2D RotateTexture(Texture2D t, bool clockwise)
    {
        Color32[] original = t.GetPixels32();
        Color32[] rotated = new Color32[original.Length];
        int w = t.width;
        int h = t.height;

        int iRotated, iOriginal;

        for (int j = 0; j < h; ++j)
        {
            for (int i = 0; i < w; ++i)
            {
                iRotated = (i + 1) * h - j - 1;
                iOriginal = clockwise ? original.Length - 1 - (j * w + i) : j * w + i;
                rotated[iRotated] = original[iOriginal];
            }
        }

        Texture2D rotatedTexture = new Texture2D(h, w);
        rotatedTexture.SetPixels32(rotated);
        rotatedTexture.Apply();
        return rotatedTexture;
    }
}
