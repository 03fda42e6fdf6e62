using System;
using SimpleFileBrowser;
using UnityEngine;

/// <summary>
/// Lets the host pick the picture of a share ride from the files: .jpg, .jpeg or .png. The chosen
/// path goes to the callback given with the call; cancelling calls nothing.
/// </summary>
public class SharerideImagePicker : MonoBehaviour
{
    private Action<string> onImagePicked;

    public void CallImagePicker(Action<string> onPicked)
    {
        onImagePicked = onPicked;
        FileBrowser.SetFilters(false, new FileBrowser.Filter("Images", ".jpg", ".png", ".jpeg"));
        FileBrowser.ShowLoadDialog(OnSuccess, OnCancel, FileBrowser.PickMode.Files, false, null, null, "Load", "Select");
    }

    private void OnSuccess(string[] paths)
    {
        var callback = onImagePicked;
        onImagePicked = null;
        if (paths != null && paths.Length > 0)
        {
            callback?.Invoke(paths[0]);
        }
    }

    private void OnCancel()
    {
        onImagePicked = null;
        Debug.Log("Share ride picture: cancelled");
    }
}
