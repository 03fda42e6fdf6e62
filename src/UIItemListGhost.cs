/*
 * Fills one ranking row for a ghost or player record with time, name, avatar and row number,
 * taking any of three data types through the SetGhostData overloads. Avatars come from a URL when
 * one is given, otherwise from the built-in icon list, and OnDownloadComplete reports when the
 * avatar is in place. Select and UnSelect swap the button colour, number background and focus
 * icon, and keep IsSelected in step with the look.
 */
using static Networking.Api;
using UnityEngine;
using UnityEngine.UI;

public class UIItemListGhost : UIScrollItemBase
{
    [SerializeField]
    private Color NormalNumberColor = Color.white;
    [SerializeField]
    private Color FocusingNumberColor = Color.black;

    [SerializeField]
    private Text txtName;
    [SerializeField]
    private Text txtTime;
    [SerializeField]
    private Image avatar;
    [SerializeField]
    private Image NumberBackground;
    [SerializeField]
    private Sprite NormalNumberBackground;
    [SerializeField]
    private Sprite FocusingNumberBackground;
    [SerializeField]
    private Text NumberText;
    [SerializeField]
    private GameObject VIPStar;
    [SerializeField] private Image FocusingIcon;
    [SerializeField] private Image spriteRank;

    public string Name => txtName.text;

    public string Time => txtTime.text;

    public Sprite AvatarSprite => avatar.sprite;

    public bool IsSelected { get; set; }

    public void SetGhostData(ResultGame ghost, bool hasVIP = false, System.Action OnDownloadComplete = null)
    {
        // The time is in milliseconds: it is cast to int and then divided, so 83500 gives 83
        // seconds with the fraction dropped; a null result becomes an empty string.
        txtTime.text = MyUtils.ConvertSecoundToTime((int)ghost.time / 1000, true) ?? "";
        txtName.text = ghost.playerName;
        if (!string.IsNullOrEmpty(ghost.iconUrl))
        {
            // On a download, OnDownloadComplete runs only if a sprite arrived and the avatar image
            // still exists, unlike the built-in path below, which always calls it.
            SingletonMonoBehaviour<DownloadImageManager>.Instance.LoadImage(ghost.iconUrl, (imgSprite, @params) =>
            {
                if (this.avatar != null && imgSprite != null)
                {
                    this.avatar.sprite = imgSprite;
                    OnDownloadComplete?.Invoke();
                }
            }, ImageAction.CROP, 140, 140, CacheType.None);
        }
        else
        {
            // An icon id past the end of the list falls back to entry 0.
            this.avatar.sprite = AssetModels.Instance.UserIconList[ghost.iconId >= AssetModels.Instance.UserIconList.Count ? 0 : ghost.iconId];
            OnDownloadComplete?.Invoke();
        }

        // With hasVIP the number is the raw index, so the row at index 1 shows "1"; without it,
        // index 0 shows "1".
        NumberText.text = hasVIP ? myIndex.ToString() : (myIndex + 1).ToString();
    }

    public void SetGhostData(GhostInfo ghost, bool hasVIP = false, System.Action OnDownloadComplete = null)
    {
        txtTime.text = MyUtils.ConvertSecoundToTime((int)ghost.time / 1000, true) ?? "";
        txtName.text = ghost.displayName;
        if (!string.IsNullOrEmpty(ghost.iconUrl))
        {
            SingletonMonoBehaviour<DownloadImageManager>.Instance.LoadImage(ghost.iconUrl, (imgSprite, @params) =>
            {
                if (this.avatar != null && imgSprite != null)
                {
                    this.avatar.sprite = imgSprite;
                    OnDownloadComplete?.Invoke();
                }
            }, ImageAction.CROP, 140, 140, CacheType.None);
        }
        else
        {
            this.avatar.sprite = AssetModels.Instance.UserIconList[ghost.iconId >= AssetModels.Instance.UserIconList.Count ? 0 : ghost.iconId];
            OnDownloadComplete?.Invoke();
        }

        NumberText.text = hasVIP ? myIndex.ToString() : (myIndex + 1).ToString();
    }

    public void SetRankSprite(Sprite rank)
    {
        // A row without a rank image ignores the call; a null rank hides the image.
        if(spriteRank == null)
            return;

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

    public void SetGhostData(PlayerRecord ghost, System.Action OnDownloadComplete = null)
    {
        //set ghost data into UIItem
        var iconUrl = ghost.player.iconUrl;
        txtTime.text = MyUtils.ConvertSecoundToTime((int)ghost.time / 1000, true) ?? "";
        // The name is cut with a limit of 9 before display.
        txtName.text = MyUtils.TruncateText(ghost.player.nickname, 9, true);
        if (!string.IsNullOrEmpty(iconUrl))
        {
            var downloadComplete = new DownloadImageCallback.DownloadComplete((Sprite imgSprite, object[] @params) =>
            {
                if (this.avatar != null && imgSprite != null)
                {
                    this.avatar.sprite = imgSprite;
                    OnDownloadComplete?.Invoke();
                }
            });

            SingletonMonoBehaviour<DownloadImageManager>.Instance.LoadImage(iconUrl, downloadComplete, ImageAction.CROP, 140, 140, CacheType.None);
        }
        else
        {
           this.avatar.sprite = AssetModels.Instance.UserIconList[ghost.iconId >= AssetModels.Instance.UserIconList.Count ? 0 : ghost.iconId];
            OnDownloadComplete?.Invoke();
        }

        // This overload always numbers from 1, with no VIP offset.
        NumberText.text = (myIndex + 1).ToString();
    }

    public override void UnSelect()
    {
        // The two colours are used crosswise: unselected, the button takes NormalNumberColor and
        // the number FocusingNumberColor, and Select reverses them.
        btnClick.image.color = NormalNumberColor;
        if (NumberBackground != null && NormalNumberBackground != null)
            NumberBackground.sprite = NormalNumberBackground;
        if (NumberText != null)
            NumberText.color = FocusingNumberColor;
        if (FocusingIcon != null)
            FocusingIcon.gameObject.SetActive(false);
        IsSelected = false;
    }

    public override void Select()
    {
        btnClick.image.color = FocusingNumberColor;
        if (NumberBackground != null && FocusingNumberBackground != null)
            NumberBackground.sprite = FocusingNumberBackground;
        if (NumberText != null)
            NumberText.color = NormalNumberColor;
        if (FocusingIcon != null)
            FocusingIcon.gameObject.SetActive(true);
        IsSelected = true;
    }
    public void SetNumberText(int number)
    {
        NumberText.text = number.ToString();
    }
    public void SetVIPStar(bool isOn)
    {
        // The star and the number are never shown together.
        VIPStar.SetActive(isOn);
        NumberText.gameObject.SetActive(!isOn);
    }
}
