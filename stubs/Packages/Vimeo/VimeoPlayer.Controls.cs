// Stand-in for the Vimeo SDK's player, the part its player controls use: the controller with the engine's video
// player, which plays along with the Vimeo player and raises loopPointReached at the video's end.
using UnityEngine;
using UnityEngine.Video;

namespace Vimeo.Player
{
    public partial class VimeoPlayer
    {
        private VideoController videoController;

        public VideoController controller
        {
            get
            {
                if (videoController == null)
                {
                    videoController = GetComponent<VideoController>() ?? gameObject.AddComponent<VideoController>();
                    videoController.player = this;
                }
                return videoController;
            }
        }
    }

    /// <summary>
    /// The player's engine side: its videoPlayer starts where the Vimeo player is when that plays, runs on to the
    /// video's length (raising loopPointReached there) and pauses when the Vimeo player is paused before the end.
    /// </summary>
    public class VideoController : MonoBehaviour
    {
        internal VimeoPlayer player;
        private VideoPlayer video;

        public VideoPlayer videoPlayer => video != null ? video : video = GetComponent<VideoPlayer>() ?? gameObject.AddComponent<VideoPlayer>();

        private void Update()
        {
            if (player == null)
            {
                return;
            }
            var v = videoPlayer;
            if (player.IsPlaying())
            {
                if (!v.isPlaying)
                {
                    v.length = player.duration;
                    v.time = player.GetPlaytime();
                    v.playbackSpeed = player.PlaybackSpeed;
                    v.Play();
                }
            }
            else if (v.isPlaying && (player.duration <= 0 || player.GetPlaytime() < player.duration))
            {
                v.Pause();
            }
        }
    }
}
