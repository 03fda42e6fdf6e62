/*
 * Lists friend requests the user has sent or received and shows details for a selected entry. Open
 * picks the mode, sets the title, and rebuilds the scroll list with one placeholder item per entry
 * in RuntimeData.friendRequestInfos or friendInviteInfos; the scroll then calls CreateOneItem to
 * fill each row from that array by index. Clicking a row opens the detail panel. For received
 * invites, the click first fetches the invite mail to show the sender, and for pending entries
 * (status 0) it wires Accept and Deny buttons that call the server and return to the friend screen
 * on success.
 */
using System;
using System.Collections.Generic;
using static Networking.Api;
using Networking.v1_0;
using UnityEngine;
using UnityEngine.UI;
using UniRx.Async;

public class RequestFriendScreen : MonoBehaviour
{
    [SerializeField] private Button btnYes;
    [SerializeField] private Button btnNo;
    [SerializeField] private Text titleScreen;
    [SerializeField] private GameObject requestDetail;
    [SerializeField] protected UIScrollBase scroll;
    [SerializeField] private Text textHolder;
    /// <summary>
    /// Chooses which RuntimeData array the list and click handlers read: true for sent requests,
    /// false for received invites.
    /// </summary>
    private bool isRequestOtherPlayer;
    /// <summary>
    /// Invite mail last loaded by GetMail; SetupFriendInvite reads its sender name.
    /// </summary>
    private inviteInfo InviteMail;

    void Awake()
    {
        // The scroll calls back into this class to fill rows and to handle clicks.
        scroll.OnClickOneItem = OnClickItem;
        scroll.OnCreateOneItem = CreateOneItem;
    }

    protected virtual void OnClickItem(int index)
    {
        if (isRequestOtherPlayer)
        {
            SetupFriendRequest(index);
        }else{
            SetupFriendInvite(index).Forget();
        }
    }

     /// <summary>
     /// Builds the detail for a sent request. The date is converted to local time and each part
     /// below 10 gets a leading zero, so month 3 and hour 9 become 03 and 09. The detail names both
     /// users, and the sender field is left empty.
     /// </summary>
     private void SetupFriendRequest(int index){
       string UserInfomation = "ニックネーム: " + RuntimeData.user.info.nickname + "\nフレンドのニックネーム: " + RuntimeData.friendRequestInfos[index].user.nickname;
            DateTime postDate = WorldTimeAPI.Instance.ParseDateTime(RuntimeData.friendRequestInfos[index].createdDate);
            postDate = postDate.ToLocalTime();
            string hour = postDate.Hour < 10 ? "0" + postDate.Hour.ToString() : postDate.Hour.ToString();
            string minute = postDate.Minute < 10 ? "0" + postDate.Minute.ToString() : postDate.Minute.ToString();
            string second = postDate.Second < 10 ? "0" + postDate.Second.ToString() : postDate.Second.ToString();

            string month = postDate.Month < 10 ? "0" + postDate.Month.ToString() : postDate.Month.ToString();
            string day = postDate.Day < 10 ? "0" + postDate.Day.ToString() : postDate.Day.ToString();

            OpenDetailRequest(
                $"{postDate.Year}年{month}月{day}日 {hour}:{minute}:{second}",
                UserInfomation,
                string.Empty
            );
    }
    protected virtual async UniTask SetupFriendInvite(int index)
    {
        // Awaited first, so InviteMail holds this invite's mail before the sender line is built.
        await GetMail(RuntimeData.friendInviteInfos[index].mailId);
         DateTime postDate = WorldTimeAPI.Instance.ParseDateTime(RuntimeData.friendInviteInfos[index].createdDate);
            postDate = postDate.ToLocalTime();
            string hour = postDate.Hour < 10 ? "0" + postDate.Hour.ToString() : postDate.Hour.ToString();
            string minute = postDate.Minute < 10 ? "0" + postDate.Minute.ToString() : postDate.Minute.ToString();
            string second = postDate.Second < 10 ? "0" + postDate.Second.ToString() : postDate.Second.ToString();

            string month = postDate.Month < 10 ? "0" + postDate.Month.ToString() : postDate.Month.ToString();
            string day = postDate.Day < 10 ? "0" + postDate.Day.ToString() : postDate.Day.ToString();

            OpenDetailRequest(
                $"{postDate.Year}年{month}月{day}日 {hour}:{minute}:{second}",
                string.Empty,
                @"送信者：" + InviteMail.senderName
            );
           // Accept and Deny are shown only for status 0; for other statuses the method returns
           // right after hiding them.
           btnNo.gameObject.SetActive(RuntimeData.friendInviteInfos[index].status == 0);
           btnYes.gameObject.SetActive(RuntimeData.friendInviteInfos[index].status == 0);
           if(RuntimeData.friendInviteInfos[index].status != 0) return;
            // Old listeners are removed so that each button acts only on the index opened last.
            btnNo.onClick.RemoveAllListeners();
            btnYes.onClick.RemoveAllListeners();
            btnNo.onClick.AddListener(() => sendRequestDeny(index).Forget());
            btnYes.onClick.AddListener(() => sendRequestAccept(index).Forget());
            
    }
    protected virtual async UniTask GetMail(int mailId)
    {
        var mailInfomation = await User.GetInviteMail(mailId);

        InviteMail = mailInfomation;

    }
    /// <summary>
    /// When the deny call returns true, hides this screen and reopens the friend screen; a false
    /// result leaves everything as it is.
    /// </summary>
    public virtual async UniTask sendRequestDeny(int index)
    {
        if(await User.PutFriendDeny(new PutFriendDeny.PutObject()
        {
            ReceivedId = RuntimeData.friendInviteInfos[index].userId
        })){
            this.gameObject.SetActive(false);
            ScreenManager.Instance.OpenFriendScreen(true);
        }
    }
    /// <summary>
    /// Mirrors sendRequestDeny using the accept call.
    /// </summary>
    public virtual async UniTask sendRequestAccept(int index)
    {
        if(await User.PutFriendAccept(new PutFriendAccept.PutObject(){
            ReceivedId = RuntimeData.friendInviteInfos[index].userId
        })){
            this.gameObject.SetActive(false);
            ScreenManager.Instance.OpenFriendScreen(true);
        }
    }
    /// <summary>
    /// Fills one row from the array chosen by isRequestOtherPlayer at the row's index. A null
    /// createdDate falls back to the 0000/00/00 placeholders, and unlike the detail view the date
    /// is not converted to local time. The last argument is true for any status other than 0.
    /// </summary>
    protected virtual void CreateOneItem(UIScrollItemBase item)
    {
        UIItemListFriendMail mail = (UIItemListFriendMail) item;
        int myIndex = mail.MyIndex;
        string year  = "0000";
        string month = "00";
        string day   = "00";
            if(isRequestOtherPlayer){
                if(RuntimeData.friendRequestInfos[myIndex].createdDate != null)
                {
                 DateTime parseDatetime = WorldTimeAPI.Instance.ParseDateTime(RuntimeData.friendRequestInfos[myIndex].createdDate);
                  month = parseDatetime.Month >= 10 ? parseDatetime.Month.ToString() : "0" + parseDatetime.Month.ToString();
                  day   = parseDatetime.Day >= 10 ? parseDatetime.Day.ToString() : "0" + parseDatetime.Day.ToString();
                        year  = parseDatetime.Year.ToString();
                }
                mail.SetupMailFriend(              RuntimeData.friendRequestInfos[myIndex].user.iconId,
                                                           RuntimeData.friendRequestInfos[myIndex].user.nickname,
                                                           year + "年" + month + "月" + day + "日",
                                                           RuntimeData.friendRequestInfos[myIndex].status == 0 ? false : true
                                                          );
            }else{
                if(RuntimeData.friendInviteInfos[myIndex].createdDate != null)
                {
                 DateTime parseDatetime =
                                    WorldTimeAPI.Instance.ParseDateTime(RuntimeData.friendInviteInfos[myIndex]
                                        .createdDate);
                  month = parseDatetime.Month >= 10 ? parseDatetime.Month.ToString() : "0" + parseDatetime.Month.ToString();
                  day   = parseDatetime.Day >= 10 ? parseDatetime.Day.ToString() : "0" + parseDatetime.Day.ToString();
                        year  = parseDatetime.Year.ToString();
                }
                mail.SetupMailFriend(              RuntimeData.friendInviteInfos[myIndex].user.iconId,
                                                           RuntimeData.friendInviteInfos[myIndex].user.nickname,
                                                           year + "年" + month + "月" + day + "日",
                                                           RuntimeData.friendInviteInfos[myIndex].status == 0 ? false : true
                                                          );
            }
    }

    public void Open(bool isRequestToOtherPlayer)
    {
        titleScreen.text = isRequestToOtherPlayer ? ScreenName.REQUEST_FRIEND : ScreenName.ACCEPT_FRIEND;

        isRequestOtherPlayer = isRequestToOtherPlayer;
        CreateRequestData();
    }

    /// <summary>
    /// Existing rows are destroyed and the list cleared before Initialize, so rows do not pile up
    /// across opens. Each data entry is an empty placeholder, because rows read their content by
    /// index in CreateOneItem.
    /// </summary>
    private void CreateRequestData()
    {
        //Clear list
        foreach (UIScrollItemBase item in scroll.ListItems)
        {
            var uiItemList = (UIItemListFriendMail) item;
            Destroy(uiItemList.gameObject);
        }

        scroll.ListItems.Clear();

        Debug.Log("InitRequestData");

        List<ItemDataBase> datas = new List<ItemDataBase>();
        if (isRequestOtherPlayer)
        {
            //request to other player

            textHolder.text = "フレンド申請送信がありません。";
            // The empty-state text is shown only when the array has no entries.
            textHolder.gameObject.SetActive(RuntimeData.friendRequestInfos.Length == 0);

            foreach (friendRequestInfo requestInfo in RuntimeData.friendRequestInfos)
            {
                datas.Add(new ItemDataBase());
            }
        }
        else
        {
            //request to accept
            textHolder.text = "フレンド申請受信がありません。";
            textHolder.gameObject.SetActive(RuntimeData.friendInviteInfos.Length == 0);

            foreach (friendInviteInfo requestInfo in RuntimeData.friendInviteInfos)
            {
                datas.Add(new ItemDataBase());
            }
        }

        scroll.Initialize(datas, null, 0f);
    }

    public void OpenDetailRequest(string  title,string detail,string sender)
    {
        // Also passes the current mode to the detail panel.
        requestDetail.GetComponent<DetailRequestFriend>().SetupContents(title, detail,sender, isRequestOtherPlayer);
        requestDetail.SetActive(true);
    }
    
    /// <summary>
    /// Closes this screen and reopens the friend screen.
    /// </summary>
    public void OpenFriend()
    {
        this.gameObject.SetActive(false);
        ScreenManager.Instance.OpenFriendScreen(true);
    }
}
