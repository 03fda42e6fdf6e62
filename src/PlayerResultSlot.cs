/*
 * A race result row shows a rider's rank, name, time and icon. Its background is tinted for host
 * or local player, and the row moves to the list position that matches the rank. SetupSlot fills
 * the row in one call; every UI reference is null-checked, so prefabs without some of these
 * elements still work. SetRankSprite separately shows or hides an extra rank image, and OnEnable
 * copies the game's current time counter.
 */
using jp.co.galvivio.Application.RoomManagement;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Zenject;

public class PlayerResultSlot : MonoBehaviour
{
    [SerializeField] private GameObject slotHolder;
    [SerializeField] private Text txtRank;
    [SerializeField] private Image avatar;
    [SerializeField] private Image imageRank;
    [SerializeField] private Text txtName;
    [SerializeField] private Text txtTime;
    [SerializeField] private Image BG;
    [SerializeField] private Color _hostColor;
    [SerializeField] private Color _playerColor;
    [SerializeField] private Color _normalColor;

    [SerializeField] private Sprite imgRank1;
    [SerializeField] private Sprite imgRank2;
    [SerializeField] private Sprite imgRank3;
    [SerializeField] private Image spriteRank;

    [Inject]
    private readonly UserRankLevelResolver userRankLevelResolver;

    private string _sessionId;
    public string SessionId => _sessionId;
    public float timeCount;

    private void OnEnable()
    {
        timeCount = GameController.Instance.timeCount;
    }

    public void SetupSlot(int userId, string sessionId, int rank, string iconUrl, string name, string time, bool isRanking = true, bool isHost = false, bool isLocal = false)
    {
        if (imageRank)
        {
            // Ranks 1 to 3 get their own badge sprite. A rank at or below 3 outside that range
            // enables the badge but keeps whatever sprite it already had.
            if (rank <= 3 & isRanking)
            {
                imageRank.enabled = true;
            }
            else
            {
                imageRank.enabled = false;
            }

            if (rank == 1)
            {
                imageRank.sprite = imgRank1;
            }
            else if (rank == 2)
            {
                imageRank.sprite = imgRank2;
            }
            else if (rank == 3)
            {
                imageRank.sprite = imgRank3;
            }
        }

        _sessionId = sessionId;

        if (BG)
        {
            // Local overrides host: a row that is both gets the player color.
            BG.color = _normalColor;

            if (isHost)
            {
                BG.color = _hostColor;
            }

            if (isLocal)
            {
                BG.color = _playerColor;
            }
        }

        // Only rows that are neither host nor local have their rank text forced to white.
        if (!isHost && !isLocal && txtRank)
        {
            txtRank.color = Color.white;
        }

        if (txtRank)
        {
            txtRank.text = isRanking ? rank.ToString() : "-";
        }

        if (txtName)
        {
            txtName.text = MyUtils.TruncateText(name, 9, true);
        }

        if (txtTime)
        {
            txtTime.text = isRanking ? time : "--:--:--";
        }

        // Rank 1 goes to sibling index 0, so rows sort by rank whatever order they were created
        // in.
        this.transform.SetSiblingIndex(rank - 1);

        Debug.Log("Download icon 0: " + iconUrl);
        if (!string.IsNullOrEmpty(iconUrl))
        {
            // The icon is fetched asynchronously, cropped to 160×160 and not cached. The callback
            // checks avatar again because the row may be destroyed before the download finishes.
            DownloadImageManager.Instance.LoadImage(iconUrl, (imgSprite, @params) =>
            {
                if (avatar != null && imgSprite != null)
                {
                    avatar.sprite = imgSprite;
                }
            }, new object[] { ImageAction.CROP, 160, 160, CacheType.None });
        }
        else
        {
            if (avatar)
            {
                // An empty or null URL falls back to the first built-in user icon.
                avatar.sprite = AssetModels.Instance.UserIconList[0];
            }
        }
    }

    public void SetRankSprite(Sprite rank)
    {
        // A null sprite hides the rank image; a slot without that image ignores the call.
        if (spriteRank == null)
        {
            return;
        }

        if (rank != null)
        {
            spriteRank.sprite = rank;
            spriteRank.gameObject.SetActive(true);
        }
        else
        {
            spriteRank.gameObject.SetActive(false);
        }

    }
}
