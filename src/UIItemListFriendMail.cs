/*
 * Fills a row for a mail from a friend: sender name, send date and a marker shown when the mail
 * has been read.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIItemListFriendMail : UIScrollItemBase
{
    [SerializeField]
    private Text Nickname;
    [SerializeField]
    private Text SendDate;
    [SerializeField]
    private Image Icon;
    [SerializeField]
    private GameObject Checker;

    public void SetupMailFriend(string nickname, string sendDate, bool isReaded)
    {
        Nickname.text = nickname;
        SendDate.text = sendDate;
        Checker.SetActive(isReaded);
    }

    /// <summary>
    /// Same as the overload above, but also sets the sender's icon from the built-in icon list by
    /// id.
    /// </summary>
    public void SetupMailFriend(int iconid, string nickname, string sendDate, bool isReaded)
    {
        Icon.sprite = AssetModels.Instance.UserIconList[iconid];
        Nickname.text = nickname;
        SendDate.text = sendDate;
        Checker.SetActive(isReaded);
    }
}
