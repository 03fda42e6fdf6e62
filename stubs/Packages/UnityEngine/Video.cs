// Stand-in for UnityEngine.Video (the engine's part): a video player that keeps its source, time and speed; the
// time runs at playbackSpeed while it plays, and loopPointReached is raised at the end of a video of known length.
// It decodes and shows no picture.
namespace UnityEngine.Video
{
    public class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);

        public event EventHandler loopPointReached;

        public string url { get; set; }
        public double time { get; set; }
        /// <summary>Length of the video in seconds; 0 when unknown.</summary>
        public double length { get; set; }
        public float playbackSpeed { get; set; } = 1f;
        public bool isLooping { get; set; }
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;
        public void Pause() => isPlaying = false;

        public void Stop()
        {
            isPlaying = false;
            time = 0;
        }

        void Update()
        {
            if (!isPlaying) return;
            time += Time.deltaTime * playbackSpeed;
            if (length > 0 && time >= length)
            {
                loopPointReached?.Invoke(this);
                if (isLooping) time = 0;
                else
                {
                    time = length;
                    isPlaying = false;
                }
            }
        }
    }
}
