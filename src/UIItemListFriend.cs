/*
 * Shows a friend's nickname and built-in avatar in a list row, and swaps the button sprite when
 * selected.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIItemListFriend : UIScrollItemBase
{
    [SerializeField]
    private Text nickname;
    [SerializeField]
    private Image avatar;
    [SerializeField]
    private Sprite imageNormal;

    public void SetupFriend(string nickName, int iconId)
    {
        nickname.text = nickName;
        // The icon id indexes the shared icon list directly.
        avatar.sprite = AssetModels.Instance.UserIconList[iconId];
    }

    public override void UnSelect()
    {
        btnClick.image.sprite = imageNormal;
    }

    public override void Select()
    {
        btnClick.image.sprite = btnClick.spriteState.highlightedSprite;
    }
}
