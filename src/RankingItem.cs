using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row of the leaderboard, also used for the user's own rank above it: the position (or the
/// medal of places 1 to 3), the nickname, the ranking points, the rank icon and the avatar. A blank
/// row (no data) shows dashes.
/// </summary>
public class RankingItem : UIScrollItemBase
{
    [SerializeField] private Text txtPosition;
    [SerializeField] private Text txtNickname;
    [SerializeField] private Text txtScore;
    [SerializeField] private Image imgRankIndex;
    [SerializeField] private Image imgRank;
    [SerializeField] private Image imgAvatar;

    public Sprite AvatarSprite => imgAvatar.sprite;

    /// <summary>
    /// A leaderboard row. data is null for the blank rows that pad the list; their avatar and rank
    /// icon stay hidden.
    /// </summary>
    public void Load(PlayerScore data, Sprite rankSprite)
    {
        if (data == null)
        {
            Show("-", "-", "-");
            SetRankIndex(null);
            SetRankImage(null);
            imgAvatar.gameObject.SetActive(false);
            return;
        }

        var nickname = data.player != null ? data.player.nickname : "";
        Show(data.Position.ToString(), nickname, data.score.ToString("N0"));
        SetRankImage(rankSprite);
        imgAvatar.gameObject.SetActive(true);
        if (data.player != null && !string.IsNullOrEmpty(data.player.iconUrl))
        {
            SingletonMonoBehaviour<DownloadImageManager>.Instance.LoadImage(data.player.iconUrl,
                (Sprite sprite, object[] @params) =>
                {
                    if (imgAvatar != null && sprite != null)
                    {
                        imgAvatar.sprite = sprite;
                    }
                },
                ImageAction.CROP, 160, 160, CacheType.None);
        }
        else
        {
            var icons = AssetModels.Instance.UserIconList;
            var iconId = data.player != null ? data.player.iconId : 0;
            imgAvatar.sprite = iconId >= 0 && iconId < icons.Count ? icons[iconId] : null;
        }
    }

    /// <summary>
    /// The user's own row. rank is null while the user has no place on the board.
    /// </summary>
    public void Load(string nickname, PlayerRankLevel rank)
    {
        if (rank == null || rank.Position == 0)
        {
            Show("-", nickname, rank != null ? rank.score.ToString("N0") : "-");
            return;
        }
        Show(rank.Position.ToString(), nickname, rank.score.ToString("N0"));
    }

    /// <summary>The medal of places 1 to 3; null shows the position as a number instead.</summary>
    public void SetRankIndex(Sprite medal)
    {
        imgRankIndex.sprite = medal;
        imgRankIndex.gameObject.SetActive(medal != null);
        txtPosition.gameObject.SetActive(medal == null);
    }

    public void SetRankImage(Sprite icon)
    {
        imgRank.sprite = icon;
        imgRank.gameObject.SetActive(icon != null);
    }

    public void SetAvatar(Sprite icon)
    {
        imgAvatar.sprite = icon;
        imgAvatar.gameObject.SetActive(true);
    }

    private void Show(string position, string nickname, string score)
    {
        txtPosition.text = position;
        txtNickname.text = nickname;
        txtScore.text = score;
    }
}
