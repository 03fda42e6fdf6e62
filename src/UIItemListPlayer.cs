/*
 * Shows one player row in a player list. SetupPlayer fills in the id, one-based index, truncated
 * nickname, colours and avatar. It also stores the host and local flags, which SetStatus uses
 * later to keep those rows' background colours. Rows that have the detail-screen objects assigned
 * are reset through DetailSRSetup, and ShowUserMask, ShowHostMask and ShowPlayerRank then mark
 * them up.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
public class UIItemListPlayer : UIScrollItemBase
{
    [SerializeField] private Text Nickname;
    public string NickName => Nickname.text;
    [SerializeField] private Text Index;
    [SerializeField] private Image Avatar;
    public Sprite AvatarSprite => this.Avatar.sprite;
    [SerializeField] private Image BG;
    [SerializeField] private Sprite HighLightSprite;
    [SerializeField] private Text textStatus;
    [SerializeField] private GameObject imgStatus;
    [SerializeField] private Color _hostColor;
    [SerializeField] private Color _deactiveColor;
    [SerializeField] private Color _playerColor;
    [SerializeField] private Color _normalColor;

    #region DetailShareRideScreen
    [SerializeField] GameObject highlightUserMask;
    [SerializeField] GameObject highlightHostMask;
    [SerializeField] GameObject hostMask;
    [SerializeField] Text currentIndex;
    [SerializeField] GameObject voiceIcon;
    [SerializeField] GameObject spriteRank;

    public string Intro;
    public bool isCurrentUser = false;
    public Action OnClickPlayerItem;

    bool isHostSR = false;
    bool isLocalSR = false;
    #endregion

    private int _userId;
    public int UserId => _userId;

    public void SetupPlayer(int userId, string nickname, int IconId, string iconUrl, string intro, bool isHost = false, bool isLocal = false)
    {
        _userId = userId;

        // MyIndex is inherited, and adding one shows the first row as 1.
        Index.text = (MyIndex + 1).ToString();
        // Passes a limit of 10 to the nickname truncation.
        SetText(nickname, 10);

        if (isHost)
            this.BG.color = this._hostColor;

        // This is checked after the host colour, so a row that is both host and local ends up with
        // the player colour.
        if (isLocal)
            this.BG.color = this._playerColor;

        if (isHost || isLocal)
            this.Index.color = Color.white;

        // Kept so that SetStatus does not overwrite the host or local background.
        isHostSR = isHost;
        isLocalSR = isLocal;
        

        if (iconUrl != null && iconUrl != "")
        {
            // The download finishes later; the callback skips the assignment if the Avatar
            // reference is gone or no sprite arrived, which leaves the current sprite in place.
            SingletonMonoBehaviour<DownloadImageManager>.Instance.LoadImage(iconUrl,
                (Sprite imgSprite, object[] @params) =>
                {
                    if (this.Avatar != null && imgSprite != null)
                        this.Avatar.sprite = imgSprite;
                },
                ImageAction.CROP,
                160,
                160,
                CacheType.None);
        }
        else
        {
            // Without a URL, the avatar comes from the built-in icon list indexed by IconId.
            this.Avatar.sprite = AssetModels.Instance.UserIconList[IconId];
        }

        Intro = intro;
        // Only rows with the detail-screen masks assigned run the detail setup.
        if(highlightHostMask != null)
        {
            DetailSRSetup();
        }
    }

    public void SetText(string textStr, int maxlength)
    {
        Nickname.text = MyUtils.TruncateText(textStr, maxlength, true);
    }
    public void SetStatus(StatusSRPlayer st)
    {
        // Ready shows the status image and hides the text, while Joined and Wait show a text label
        // instead; Wait also dims non-host, non-local rows with the deactive colour.
        switch (st)
        {
            case StatusSRPlayer.Ready:
                textStatus.gameObject.SetActive(false);
                if(!isHostSR && !isLocalSR)
                {
                    this.BG.color = this._normalColor;
                }

                imgStatus.SetActive(true);
                break;
            case StatusSRPlayer.Joined:
                textStatus.text = "準備中";
                if (!isHostSR && !isLocalSR)
                {
                    this.BG.color = this._normalColor;
                }

                textStatus.gameObject.SetActive(true);
                imgStatus.SetActive(false);
                break;
            case StatusSRPlayer.Wait:
                textStatus.text = "入室待ち";
                if (!isHostSR && !isLocalSR)
                {
                    this.BG.color = this._deactiveColor;
                }

                textStatus.gameObject.SetActive(true);
                imgStatus.SetActive(false);
                break;
        }
    }

    public void ShowHighLight()
    {
        if (!HighLightSprite)
            return;

        var button = this.GetComponent<Button>();
        // Copies the other sprite states and replaces only the disabled sprite, so the highlight
        // appears while the button is not interactable.
        button.spriteState = new SpriteState()
        {
            highlightedSprite = button.spriteState.highlightedSprite,
            pressedSprite = button.spriteState.pressedSprite,
            selectedSprite = button.spriteState.selectedSprite,
            disabledSprite = this.HighLightSprite
        };
    }

    #region UpdateinScreen
    public void DetailSRSetup()
    {
        highlightUserMask.SetActive(false);
        highlightHostMask.SetActive(false);
        hostMask.SetActive(false);
        isCurrentUser = false;
        // The index comes from the row's position among its siblings, so the third child shows 3;
        // it is drawn red until a mask call turns it white.
        currentIndex.text = (transform.GetSiblingIndex() + 1).ToString();
        currentIndex.color = Color.red;
        voiceIcon.SetActive(RuntimeData.currentFocusShareRide.isActiveVoiceChat);
    }

    public void ShowUserMask()
    {
        highlightUserMask.SetActive(true);
        currentIndex.color = Color.white;
        isCurrentUser = true;
    }

    public void ShowHostMask()
    {
        currentIndex.color = Color.white;
        highlightHostMask.SetActive(true);
        hostMask.SetActive(true);
    }

    public void ShowPlayerRank(Sprite imgRank)
    {
        // Rows without a rank object do nothing, and a null sprite hides the rank.
        if (spriteRank == null)
            return;

        if (imgRank != null)
        {
            spriteRank.GetComponent<Image>().sprite = imgRank;
            spriteRank.gameObject.SetActive(true);
        }
        else
            spriteRank.gameObject.SetActive(false);
    }

    #endregion
}
