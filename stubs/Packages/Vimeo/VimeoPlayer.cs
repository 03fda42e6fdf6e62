// Stand-in for the Vimeo SDK's player (Vimeo.Player.VimeoPlayer, the account settings with a player): a plain video
// player that keeps the playing time and speed. Loading (a stream link or a video of the account by its id in
// vimeoVideoId, or a local file that must exist) gets the video ready on the next frame
// (OnVideoMetadataLoad, OnFrameReady, then OnVideoStart and OnPlay if autoPlay); while playing, the time runs at the
// playback speed. It decodes and shows no picture; a video of unknown length (duration 0) never reaches its end.
using System;
using System.IO;
using UnityEngine;

namespace Vimeo.Player
{
    public class VimeoPlayer : VimeoSettings
    {
        public bool autoPlay;
        /// <summary>The video LoadVideo() plays: an id of the account's videos or a link.</summary>
        public string vimeoVideoId;
        public bool muteAudio;
        /// <summary>Seconds the video starts at when it first plays.</summary>
        public int startTime;
        /// <summary>Length of the video in seconds; 0 when unknown.</summary>
        public float duration;

        public event Action OnVideoMetadataLoad;
        public event Action OnFrameReady;
        public event Action OnVideoStart;
        public event Action OnPlay;
        public event Action OnVideoFinish;

        /// <summary>True when the video comes from a local file, false when streamed.</summary>
        public bool LocalMode { get; private set; }
        public float PlaybackSpeed { get; private set; } = 1f;

        private float time;
        private bool loading;
        private bool ready;
        private bool playing;
        private bool started;
        private bool seeked;

        public void LoadVideo()
        {
            Load(vimeoVideoId, false);
        }

        public void LoadVideo(string url)
        {
            Load(url, false);
        }

        public void LoadVideoLocal(string path)
        {
            Load(path, true);
        }

        private void Load(string source, bool local)
        {
            LocalMode = local;
            ready = playing = started = seeked = false;
            time = 0;
            if (local && !File.Exists(source))
            {
                Debug.LogError("VimeoPlayer: no video file at " + source);
                loading = false;
                return;
            }
            loading = true;
        }

        public float GetPlaytime()
        {
            return time;
        }

        public bool IsPlaying()
        {
            return playing;
        }

        public void Play()
        {
            if (!ready || playing)
            {
                return;
            }
            if (!started)
            {
                started = true;
                if (!seeked && time < startTime)
                {
                    time = startTime;
                }
                OnVideoStart?.Invoke();
            }
            playing = true;
            OnPlay?.Invoke();
        }

        public void Pause()
        {
            if (!playing)
            {
                return;
            }
            playing = false;
        }

        public void SetTime(float seconds)
        {
            time = Mathf.Max(0, duration > 0 ? Mathf.Min(seconds, duration) : seconds);
            seeked = true;
        }

        public void SetPlaybackSpeed(float speed)
        {
            PlaybackSpeed = Mathf.Max(0, speed);
        }

        private void Update()
        {
            if (loading)
            {
                loading = false;
                ready = true;
                OnVideoMetadataLoad?.Invoke();
                OnFrameReady?.Invoke();
                if (autoPlay)
                {
                    Play();
                }
                return;
            }
            if (!playing)
            {
                return;
            }
            time += Time.deltaTime * PlaybackSpeed;
            if (duration > 0 && time >= duration)
            {
                time = duration;
                playing = false;
                OnVideoFinish?.Invoke();
            }
        }
    }
}
