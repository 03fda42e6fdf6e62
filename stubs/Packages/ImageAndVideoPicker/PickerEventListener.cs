// Stand-in for the Image and Video Picker plugin: the events its native picker raises. Nothing on the
// desktop opens that picker, so they are only listened to.
using UnityEngine;

namespace ImageAndVideoPicker
{
    public enum ImageOrientation { UNKNOWN, NORMAL, ROTATE_90, ROTATE_180, ROTATE_270, FLIP_HORIZONTAL, FLIP_VERTICAL, TRANSPOSE, TRANSVERSE }
}

public static class PickerEventListener
{
    public delegate void ImageSelected(string path, ImageAndVideoPicker.ImageOrientation orientation);
    public delegate void ImageLoaded(string path, Texture2D texture, ImageAndVideoPicker.ImageOrientation orientation);
    public delegate void Error(string message);
    public delegate void Cancel();

    public static event ImageSelected onImageSelect;
    public static event ImageLoaded onImageLoad;
    public static event Error onError;
    public static event Cancel onCancel;
}
