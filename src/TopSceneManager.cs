using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using Networking;
using Networking.Attributes;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Vimeo;

/// <summary>
/// The top scene that login leads to. It has SoundManager sync the music list with the tracks of the
/// current top display, loads the archive videos of the Vimeo account into RuntimeData, and offers the
/// way on to the home scene and to the livestream scene. It stays across scene loads, so the livestream
/// scene reads the videos from here; back on the top scene, the one that stayed takes the new buttons.
/// </summary>
public class TopSceneManager : SingletonMonoBehaviour<TopSceneManager>
{
    [SerializeField] private Button btnHome;
    [SerializeField] private Button btnLiveStream;
    [SerializeField] private VimeoSettings vimeoSettings;

    private bool isSyncingMusic;

    /// <summary>
    /// True once the archive videos are in RuntimeData.ArchiveVideos and ArchiveThumbnail.
    /// </summary>
    public bool IsVideoLoaded { get; private set; }

    protected override void Awake()
    {
        var first = Instance;
        if (first != null && first != this)
        {
            first.ComeBack(btnHome, btnLiveStream);
        }
        base.Awake();
        if (first != this)
        {
            return;
        }

        DontDestroyOnLoad(gameObject);
        // SoundManager would start the sync on the first frame of this scene; it waits until the tracks
        // of the top display are known.
        var sound = SoundManager.Instance;
        if (sound != null && !sound.gotSoundAdmin)
        {
            sound.gotSoundAdmin = true;
            isSyncingMusic = true;
        }
    }

    private void Start()
    {
        if (Instance != this)
        {
            return;
        }

        SetButtons(btnHome, btnLiveStream);
        if (SoundManager.Instance != null)
        {
            SoundManager.Instance.StopBackgroundMusic();
        }
        if (isSyncingMusic)
        {
            SyncMusic().Forget();
        }
        GetVimeoVideos();
    }

    /// <summary>
    /// Asks the Vimeo account for its videos again; IsVideoLoaded is false until they have come.
    /// </summary>
    public void GetVimeoVideos()
    {
        IsVideoLoaded = false;
        if (!vimeoSettings.vimeoSignIn)
        {
            vimeoSettings.SignIn(AppConfig.VIMEO_TOKEN);
        }
        vimeoSettings.videoListUrl = Api.Config.Domain + new GetVimeoVideosRequest().GetPathAttribute();
        vimeoSettings.OnVideoListLoad -= OnVideoListLoad;
        vimeoSettings.OnVideoListLoad += OnVideoListLoad;
        vimeoSettings.GetVideosInAccount();
    }

    public void OpenHomeScene()
    {
        SceneManager.LoadScene("HomeScene");
    }

    public void OpenLiveStreamScene()
    {
        SceneManager.LoadScene("LiveStreamScene");
    }

    private void OnVideoListLoad(List<VimeoVideo> videos)
    {
        RuntimeData.ArchiveVideos = videos;
        RuntimeData.ArchiveThumbnail = videos.ConvertAll(video => video.thumbnail);
        IsVideoLoaded = true;
        Debug.Log("Archive videos: " + videos.Count);
    }

    /// <summary>
    /// The tracks of the top display shown now (else of the first one; else every track of the list) are
    /// the ones the top scene plays; then SoundManager syncs the downloaded files with the list.
    /// </summary>
    private async UniTask SyncMusic()
    {
        var sound = SoundManager.Instance;
        var displays = await Api.Images.GetTopDisplay();
        var display = displays?.FirstOrDefault(IsShownNow) ?? displays?.FirstOrDefault();
        var ids = display?.musicId?.ToList() ?? new List<int>();
        if (ids.Count == 0)
        {
            var list = await Api.SoundAd.GetSoundAdminList();
            ids = list?.Select(item => item.id).ToList() ?? ids;
        }

        sound.listIDInTop.Clear();
        sound.listIDInTop.AddRange(ids);
        await sound.GetSoundFromAdmin();
    }

    private static bool IsShownNow(TopImageInfo info)
    {
        var now = DateTime.Now;
        return DateTime.TryParse(info.startTime, out var start) && DateTime.TryParse(info.endTime, out var end)
            && start <= now && now <= end;
    }

    /// <summary>
    /// Back on the top scene (from the livestream scene): the buttons of the new scene lead on, and the
    /// top scene's music plays again.
    /// </summary>
    private void ComeBack(Button home, Button liveStream)
    {
        SetButtons(home, liveStream);
        var sound = SoundManager.Instance;
        if (sound != null)
        {
            sound.StopBackgroundMusic();
            sound.BackSoundToTop();
        }
    }

    private void SetButtons(Button home, Button liveStream)
    {
        btnHome = home;
        btnLiveStream = liveStream;
        btnHome.onClick.AddListener(OpenHomeScene);
        btnLiveStream.onClick.AddListener(OpenLiveStreamScene);
    }
}
