// Stand-in for NativeGallery: the gallery is the file dialog of the SimpleFileBrowser stand-in (a command
// types the picture's path); images load from their file.
using System.IO;
using SimpleFileBrowser;
using UnityEngine;

public static class NativeGallery
{
    public enum Permission { Denied = 0, Granted = 1, ShouldAsk = 2 }

    public delegate void MediaPickCallback(string path);

    public static Permission GetImageFromGallery(MediaPickCallback callback, string title = "", string mime = "image/*")
    {
        FileBrowser.SetFilters(false, new FileBrowser.Filter("Images", ".jpg", ".jpeg", ".png"));
        var shown = FileBrowser.ShowLoadDialog(paths => callback?.Invoke(paths[0]), () => callback?.Invoke(null),
            FileBrowser.PickMode.Files, false, null, null, string.IsNullOrEmpty(title) ? "Gallery" : title);
        return shown ? Permission.Granted : Permission.Denied;
    }

    public static Texture2D LoadImageAtPath(string imagePath, int maxSize = -1, bool markTextureNonReadable = true,
        bool generateMipmaps = true, bool linearColorSpace = false)
    {
        if (string.IsNullOrEmpty(imagePath) || !File.Exists(imagePath)) return null;
        var texture = new Texture2D(2, 2);
        return texture.LoadImage(File.ReadAllBytes(imagePath)) ? texture : null;
    }
}
