/*
 * Switches a panel between a video player and a 360 image. It subscribes ShowVideo to the
 * player-selection event in Start and unsubscribes in OnDestroy if the controller still exists.
 */
using UniRx.Async;
using UnityEngine;
using UnityEngine.Video;

public class View360 : MonoBehaviour
{
    [SerializeField] Material image360Material;
    [SerializeField] GameObject video;
    [SerializeField] GameObject image;
    [SerializeField] RenderTexture image360Texture;

    VideoTimeService vdT;
    VideoPlayer vp;

	void Start()
    {
        SingletonMonoBehaviour<GameController>.Instance.OnSelectPlayer += ShowVideo;
        vdT = FindObjectOfType<VideoTimeService>();
	}

    void OnDestroy()
    {
        if (SingletonMonoBehaviour<GameController>.Instance)
        {
            SingletonMonoBehaviour<GameController>.Instance.OnSelectPlayer -= ShowVideo;
        }
    }

    void Update()
    {
    }

    public void ShowVideo(bool isLocalPlayer, string name)
    {
        video.SetActive(true);
        image.SetActive(false);
        vp = video.GetComponent<VideoPlayer>();
    }

    public async UniTask ShowImage360(string path)
    {
        video.SetActive(false);
        image.SetActive(true);
        if (image360Texture == null)
        {
            // When no render texture is assigned, a 4096x4096 temporary one is created once and
            // reused by later calls.
            image360Texture = RenderTexture.GetTemporary(4096, 4096);
        }
        var loadedTexture = await MyUtils.GetTextureFromLocalFile(path, null);
        // The loaded texture's pixels are copied into the render texture, so the loaded texture is
        // destroyed right after to free its memory.
        Graphics.Blit(loadedTexture, image360Texture);
        Destroy(loadedTexture);
    }
}
