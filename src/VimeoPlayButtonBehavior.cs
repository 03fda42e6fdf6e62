/*
 * Resets a play button's image when a Vimeo video reaches its end. Once the player starts,
 * EndReach is hooked to the Unity VideoPlayer's loopPointReached event, and both hooks are removed
 * on disable.
 */
using UnityEngine;
using Vimeo.Controls.Player;
using Vimeo.Player;

public class VimeoPlayButtonBehavior : MonoBehaviour
{
    private VimeoPlayer _vimeoPlayer = null;
    [SerializeField]
    private PlayButton _playButton = null;
    // Start is called before the first frame update
    void Start()
    {
        _vimeoPlayer = FindObjectOfType<VimeoPlayer>();
        _vimeoPlayer.OnPlay += Setup;
    }

    private void Setup()
    {
        _vimeoPlayer.controller.videoPlayer.loopPointReached += EndReach;
    }

    private void EndReach(UnityEngine.Video.VideoPlayer vp)
    {

        _playButton.SetPlayImage();
    }

    private void OnDisable()
    {
        _vimeoPlayer.controller.videoPlayer.loopPointReached -= EndReach;
        _vimeoPlayer.OnPlay -= Setup;
    }
}
