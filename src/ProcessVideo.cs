/*
 * Drives a video player so its position follows a course time held by CourseDataEncoder, taking
 * speed from the local rider or from a viewed remote player. SetupVideo loads the video. Once the
 * first frame arrives or a delayed fallback fires, it holds the video at speed 0, sets the start
 * time from the course, and waits for a player before choosing the 360 or normal view. Each frame,
 * Update seeks when the video has drifted too far, advances the predicted course time from the
 * rider speed, and turns the gap into a playback rate. Playback stops when the video finishes, the
 * course ends, or the end margin is reached.
 */
using System.Collections;
using RenderHeads.Media.AVProVideo;
using UnityEngine;
using UnityEngine.UI;
using Vimeo.Player;

public class ProcessVideo : MonoBehaviour
{
    [SerializeField] private VimeoPlayer vimeoPlayer;
    [SerializeField] private RawImage preview;
    public  BikePlayer localPlayer;
    private jp.co.galvivio.Application.RoomManagement.Player viewPlayer;
    public System.Action OnLoadVideoSuccess;
    
    public BikePlayer LocalPlayer
    {
        get => localPlayer;
        set => localPlayer = value;
    }

    [Header("View Setting")] 
    [SerializeField] private ApplyToMesh _view360;
    [SerializeField] private MeshRenderer _view360MeshRenderer;
    [SerializeField] private GameObject _viewNormal;
    [SerializeField] private Camera _mainCamera;
    /// <summary>
    /// Upper bound on the rate SmoothDamp may produce; both constants are currently 2.0.
    /// </summary>
    private float GetMaxVideoPlaybackRate()
    {
        if (vimeoPlayer.LocalMode)
        {
            //Return max speed on local mode
            return maxVideoPlaybackLocal;
        }
        else
        {
            //Return max speed on stream mode
            return maxVideoSmoothSpeed;
        }
    }

    private float GetCurrentVideoTime()
    {
        return vimeoPlayer.GetPlaytime();
    }
    
    /// <summary>
    /// Users of type other than 1 with a local player use its speed, except in the "ready" state or
    /// when the controller reports 0 while Speed is nonzero, which both give 0. Otherwise the
    /// viewed player's speed is used, and with neither player the result is 0.
    /// </summary>
    private float GetPlayerSpeed()
    {
        if (LocalPlayer != null && RuntimeData.user.type != 1)
        {
            if (localPlayer.controller.Player.state != "ready")
            {
                if (localPlayer.controller.Player.speed == 0 && localPlayer.Speed != 0)
                {
                    return 0;
                }
                else
                {
                    return localPlayer.Speed;
                }
            }
            else
            {
                return 0;
            }
        }
        else if (viewPlayer != null)
        {
            return viewPlayer.speed;
        }

        return 0;
    }

    public bool IsViewPlayerLoaded => LocalPlayer != null || viewPlayer != null;
    /// <summary>
    /// Stops 0.1 before the end, e.g. a maximum of 300 ends syncing at 299.9, and stays false once
    /// finishing is flagged.
    /// </summary>
    public bool IsSyncVideo
    {
        get
        {
            return GetCurrentVideoTime() < CourseDataEncoder.Instance.MaxVideoTime - 0.1f && !_isFinishPlaying;
        }
    }

    
    private void Update()
    {
        // Example: desired 40, video at 33 gives a gap of 7 ≥ 5, so a seek follows. No seek
        // happens when the desired time is past the video's maximum.
        var differentVideoTime = Mathf.Abs(CourseDataEncoder.Instance.DesiredTime - GetCurrentVideoTime());
        if (differentVideoTime >= seekThreshold &&
            CourseDataEncoder.Instance.DesiredTime <= CourseDataEncoder.Instance.MaxVideoTime)
        {
            Debug.LogError("!!!================= Need Recheck Time");
            CheckVideoTime(CourseDataEncoder.Instance.DesiredTime);
        }


        CourseDataEncoder.Instance.IncreaseClientPredictionTime(GetPlayerSpeed(), Time.deltaTime);
        // The returned position is discarded; only the velocity written through ref is used as the
        // playback rate. It is smoothed over 0.5 s, capped by the max rate, and clamped at 0 so
        // the video never runs backwards.
        Mathf.SmoothDamp(GetCurrentVideoTime(),
            CourseDataEncoder.Instance.DesiredTime,
            ref _videoSmoothSpeed,
            0.5f,
            GetMaxVideoPlaybackRate());
        _videoSmoothSpeed = Mathf.Max(0, _videoSmoothSpeed);

        if (IsSyncVideo)
        {
            Update_VimeoPlayer();
        }
        else
        {
            vimeoPlayer.SetPlaybackSpeed(0);
        }
    }

    public void SetupVideo(string url, bool isStream = false)
    {
        Debug.Log("$$$================= Test: URL: " + url);
        this.isStream = isStream;
        if (isStream)
        {
            vimeoPlayer.LoadVideo(url);
        }
        else
        {
            vimeoPlayer.LoadVideoLocal(url);
        }

        // Captured by the local function so its body runs once, whichever of the frame-ready event
        // or the fallback arrives first.
        var isLoadAndPrepareDone = false;
        
        vimeoPlayer.OnVideoFinish += () => { _isFinishPlaying = true; };
        vimeoPlayer.OnFrameReady += () =>
        {
            Debug.Log("$$$================= Prepare Video OnFrameReady DONE:");
            LoadVideoDone();
        };
        vimeoPlayer.OnVideoMetadataLoad += () => { };

        vimeoPlayer.OnVideoStart += () =>
        {
            Debug.Log("$$$================= Video OnVideoStart DONE =================== $$$");
            // Fallback that calls LoadVideoDone after a delay in case OnFrameReady never fires.
            CoroutineUtils.CreateCoroutine(12, () =>
            {
                Debug.Log("$$$================= WaitToFrameReady DONE -> Check if OnFrameReady isn't invoke =================== $$$");
                LoadVideoDone();
            });

        };

        void LoadVideoDone()
        {
            if (isLoadAndPrepareDone) return;
            Debug.Log("$$$================= LoadVideoDone Done -> DoCheckViewPlayerReady ========$$");
            isLoadAndPrepareDone = true;
            vimeoPlayer.muteAudio = true;
            vimeoPlayer.SetPlaybackSpeed(0);

            // The first geometry's video time, truncated to int.
            vimeoPlayer.startTime = (int) CourseDataEncoder.Instance.courseInfo.GeometryList[0].VideoTime;

            // Stopping by name first keeps a single running instance; Unity's name-based
            // StopCoroutine affects only coroutines started by name.
            StopCoroutine(nameof(DoCheckViewPlayerReady));
            StartCoroutine(nameof(DoCheckViewPlayerReady));
            _view360.Offset = new Vector2(0, -0.03f);
        }

        vimeoPlayer.muteAudio = true;
        vimeoPlayer.autoPlay = true;
        IsPrepared = true;
        Debug.Log("$$$================= Prepare Video DONE:");
    }

    /// <summary>
    /// Waits until a local or viewed player exists before choosing the view and raising
    /// OnLoadVideoSuccess.
    /// </summary>
    private IEnumerator DoCheckViewPlayerReady()
    {
        yield return new WaitUntil(() => IsViewPlayerLoaded);
        var is360View = RuntimeData.courseInfo.isRace360;
        _view360.gameObject.SetActive(is360View);
        _view360MeshRenderer.enabled = is360View;
        _viewNormal.SetActive(!is360View);
        _mainCamera.clearFlags = is360View ? CameraClearFlags.SolidColor : CameraClearFlags.Depth;

        Debug.Log("$$$================= DoCheckViewPlayerReady DONE:");
        OnLoadVideoSuccess?.Invoke();
    }

    public void OnEndCourse()
    {
        _isFinishPlaying = true;
        OnEndCourse_VimeoPlayer();
    }


    public void CheckVideoTime(float videoTime)
    {
        CheckVideoTime_VimeoPlayer(videoTime);
    }

    public double GetVideoTime()
    {
        return GetVideoTime_VimeoPlayer();
    }

    /// <summary>
    /// Users of type 1 skip the running-local-player check, but they get a rate only while a viewed
    /// player exists. The isStarted guard makes Update call Play at most once.
    /// </summary>
    private void Update_VimeoPlayer()
    {
        if (!LocalPlayer || !LocalPlayer.IsRunning)
        {
            if (RuntimeData.user.type != 1)
            {
                vimeoPlayer.SetPlaybackSpeed(0);
                return;
            }
        }

        if (!vimeoPlayer.IsPlaying() && !isStarted && IsViewPlayerLoaded)
        {
            isStarted = true;
            vimeoPlayer.Play();
        }

        if (RuntimeData.user.type != 1)
        {
            vimeoPlayer.SetPlaybackSpeed(_videoSmoothSpeed);
        }
        else
        {
            if (viewPlayer != null)
            {
                vimeoPlayer.SetPlaybackSpeed(_videoSmoothSpeed);
            }
        }
    }

    private void OnEndCourse_VimeoPlayer()
    {
        vimeoPlayer.Pause();
    }


    private double GetVideoTime_VimeoPlayer()
    {
        return vimeoPlayer.GetPlaytime();
    }


    /// <summary>
    /// For users of type other than 1, seeks to the exact time, refreshes LocalPlayer from
    /// PlayerManager, and resumes only if that rider is running. For others, seeks to the time
    /// truncated to int and resumes only with a viewed player; otherwise the speed is 0.
    /// </summary>
    private void CheckVideoTime_VimeoPlayer(float videoTime)
    {
        if (RuntimeData.user.type != 1)
        {
            vimeoPlayer.SetTime(videoTime);
            LocalPlayer = PlayerManager.Instance.LocalBiker;
            if (!LocalPlayer || !LocalPlayer.IsRunning)
            {
                vimeoPlayer.SetPlaybackSpeed(0);
                return;
            }

            if (!vimeoPlayer.IsPlaying())
            {
                vimeoPlayer.Play();
            }

            vimeoPlayer.SetPlaybackSpeed(_videoSmoothSpeed);
            return;
        }

        Debug.LogError(videoTime);
        vimeoPlayer.SetTime((int) videoTime);
        if (viewPlayer != null)
        {
            if (!vimeoPlayer.IsPlaying())
            {
                vimeoPlayer.Play();
            }

            vimeoPlayer.SetPlaybackSpeed(_videoSmoothSpeed);
            return;
        }

        vimeoPlayer.SetPlaybackSpeed(0);
    }

    /// <summary>
    /// Passing null, the default, clears the viewed player, so the speed falls back to 0 when there
    /// is no local player either.
    /// </summary>
    public void TakePlayer(jp.co.galvivio.Application.RoomManagement.Player player = null)
    {
        Debug.LogError($"TakePlayer:{player}");
        this.viewPlayer = player;
    }
    public bool IsViewPlayerNull()
    {
        return this.viewPlayer == null;
    }

    private bool isStarted = false;
    private bool isStream = false;
    private bool isEndVideo = false;
    private bool isSeeking = false;

    /// <summary>
    /// Playback rate produced by SmoothDamp in Update and applied in Update_VimeoPlayer and
    /// CheckVideoTime_VimeoPlayer.
    /// </summary>
    private float _videoSmoothSpeed;
    const float maxVideoSmoothSpeed = 2.0f;
    const float maxVideoPlaybackLocal = 2.0f;
    const float seekThreshold = 5f;

    /// <summary>
    /// Set by the player's finish event or by OnEndCourse, and never cleared here, so IsSyncVideo
    /// stays false afterwards.
    /// </summary>
    private bool _isFinishPlaying;

    [HideInInspector] public bool IsPrepared;
}
