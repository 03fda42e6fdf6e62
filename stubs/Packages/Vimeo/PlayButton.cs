// Stand-in for the Vimeo SDK's player controls: the play/pause button, which shows the play picture or the
// pause one.
using UnityEngine;
using UnityEngine.UI;

namespace Vimeo.Controls.Player
{
    public class PlayButton : MonoBehaviour
    {
        public Image image;
        public Sprite playSprite;
        public Sprite pauseSprite;

        /// <summary>True while the button shows the play picture (the video is stopped).</summary>
        public bool ShowsPlay { get; private set; } = true;

        public void SetPlayImage() => Show(true);

        public void SetPauseImage() => Show(false);

        void Show(bool play)
        {
            ShowsPlay = play;
            if (image != null) image.sprite = play ? playSprite : pauseSprite;
        }
    }
}
