/*
 * Signs in to the Vimeo settings object at start when it is not already signed in, requests the
 * account's videos, and loads a chosen video for autoplay.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Vimeo.Player;

public class VimeoVideoController : MonoBehaviour
{
    public Vimeo.VimeoSettings manager;


    private List<string> _thumbnails;

    void Start()
    {
        Debug.Log(manager.vimeoSignIn);
        if (!manager.vimeoSignIn)
        {
            manager.SignIn(AppConfig.VIMEO_TOKEN);
        }
    }

    public void GetVideos()
    {
        // Skips the request when archive videos are already held, so the account list is fetched
        // only while that list is null or empty.
        if(RuntimeData.ArchiveVideos != null && RuntimeData.ArchiveVideos.Count > 0)
        {
            return;
        }
        _thumbnails = null;
        manager.GetVideosInAccount();
    }

    public void LoadVideo(string videoUrl)
    {
        var vimeoPlayer = manager as VimeoPlayer;

        vimeoPlayer.autoPlay = true;
        vimeoPlayer.vimeoVideoId = videoUrl;
        vimeoPlayer.LoadVideo();
    }
}
