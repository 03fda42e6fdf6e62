/*
 * Fills a mail row with title and send time, shows the checker when the mail has been read, and
 * swaps the button sprite on selection.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIItemListMail : UIScrollItemBase
{
    [SerializeField]
    private Text mailName;
    [SerializeField]
    private Text mailTime;
    [SerializeField]
    private Sprite imageNormal;

    [SerializeField]
    private GameObject checker;

    public void SetupMail(string Title, string sendTime, bool isReaded)
    {
        mailName.text = Title;
        mailTime.text = sendTime;
        checker.SetActive(isReaded);
    }

    public override void UnSelect()
    {
        btnClick.image.sprite = imageNormal;
    }

    public override void Select()
    {
        // The selected look reuses the button's own highlighted sprite from its sprite state.
        btnClick.image.sprite = btnClick.spriteState.highlightedSprite;
    }
}
