using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The name tag over a rider on the ride video: the rider's name and icon on the rider's colour.
/// It follows its Target on screen; the local rider's tag is highlighted.
/// </summary>
public class InfomationComponent : MonoBehaviour
{
    /// <summary>The riders' colours, by their place in the room's player list.</summary>
    private static readonly Color32[] PlayerColors =
    {
        new Color32(231, 76, 60, 255),
        new Color32(52, 152, 219, 255),
        new Color32(46, 204, 113, 255),
        new Color32(241, 196, 15, 255),
        new Color32(155, 89, 182, 255),
        new Color32(230, 126, 34, 255),
        new Color32(26, 188, 156, 255),
        new Color32(236, 240, 241, 255),
    };

    [SerializeField] private Text txtName;
    [SerializeField] private Image logo;
    [SerializeField] private Image background;
    [SerializeField] private GameObject localPlayerHighlight;
    [SerializeField] private Vector3 offset = new Vector3(0f, 1.5f, 0f);
    [SerializeField] private GameObject likeMark;
    [SerializeField] private float likeSeconds = 2f;

    private float likeTimeLeft;

    public Transform Target { get; set; }

    public Canvas CanvasVideo { get; set; }

    public Color32 MyColor { get; private set; } = PlayerColors[0];

    public void SetData(int indexInList, string playerName, bool isLocal, int indexAvatar)
    {
        MyColor = PlayerColors[Mathf.Abs(indexInList) % PlayerColors.Length];
        if (background)
        {
            background.color = MyColor;
        }
        if (txtName)
        {
            txtName.text = playerName;
        }
        if (localPlayerHighlight)
        {
            localPlayerHighlight.SetActive(isLocal);
        }
        UpdateAvatar(indexAvatar);
    }

    /// <summary>Shows the logo of the rider's avatar; an unknown avatar keeps the current one.</summary>
    public void UpdateAvatar(int indexAvatar)
    {
        var avatar = AssetModels.Instance.GetCharacterAvatarAsset(indexAvatar);
        if (avatar != null && avatar.Logo != null && logo)
        {
            logo.sprite = avatar.Logo;
        }
    }

    public void CanShow(bool isShow)
    {
        gameObject.SetActive(isShow);
    }

    /// <summary>Someone liked this rider: the like mark shows on the tag for likeSeconds.</summary>
    public void PlayerLiked()
    {
        likeTimeLeft = likeSeconds;
        if (likeMark)
        {
            likeMark.SetActive(true);
        }
    }

    private void LateUpdate()
    {
        if (likeTimeLeft > 0)
        {
            likeTimeLeft -= Time.deltaTime;
            if (likeTimeLeft <= 0 && likeMark)
            {
                likeMark.SetActive(false);
            }
        }
        if (Target == null)
        {
            return;
        }
        var camera = CanvasVideo != null && CanvasVideo.worldCamera != null ? CanvasVideo.worldCamera : Camera.main;
        if (camera == null)
        {
            return;
        }
        transform.position = camera.WorldToScreenPoint(Target.position + offset);
    }
}
