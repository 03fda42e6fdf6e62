using System.Collections.Generic;
using System.Linq;
using Networking.v1_0;
using UniRx.Async;
using UnityEngine;
using UnityEngine.UI;
using static Networking.Api;

/// <summary>
/// The friend list, with the ways to the player search and to the friend requests sent and received.
/// The requests are fetched even while the screen is hidden, so the badge shows how many wait for an
/// answer.
/// </summary>
public class FriendScreen : MonoBehaviour
{
    [SerializeField] private UIScrollBase scroll;
    [SerializeField] private Text textHolder;
    [SerializeField] private Button btnSearch;
    [SerializeField] private Button btnRequestSent;
    [SerializeField] private Button btnRequestReceived;
    [SerializeField] private Button btnBack;
    [SerializeField] private GameObject requestBadge;
    [SerializeField] private Text txtRequestCount;

    private void Awake()
    {
        scroll.OnCreateOneItem = CreateOneItem;
        scroll.OnClickOneItem = OnClickItem;
    }

    private void Start()
    {
        btnSearch.onClick.AddListener(() => ScreenManager.Instance.OpenSearchPlayerScreen(true));
        btnRequestSent.onClick.AddListener(() => OpenRequests(true).Forget());
        btnRequestReceived.onClick.AddListener(() => OpenRequests(false).Forget());
        btnBack.onClick.AddListener(() => ScreenManager.Instance.OpenFriendScreen(false));
    }

    private void OnEnable()
    {
        UpdateFriendList().Forget();
        UpdateFriendRequest().Forget();
    }

    /// <summary>
    /// Fetches the requests sent (RuntimeData.friendRequestInfos) and received (friendInviteInfos); a
    /// failed fetch leaves an empty list.
    /// </summary>
    public async UniTask UpdateFriendRequest()
    {
        RuntimeData.friendRequestInfos = await User.GetFriendRequest() ?? new friendRequestInfo[0];
        RuntimeData.friendInviteInfos = await User.GetFriendInvite() ?? new friendInviteInfo[0];
        int waiting = RuntimeData.friendInviteInfos.Count(invite => invite.status == 0);
        requestBadge.SetActive(waiting > 0);
        txtRequestCount.text = waiting.ToString();
    }

    public async UniTask UpdateFriendList()
    {
        RuntimeData.friends = await User.GetFriendInfo() ?? new friend[0];
        textHolder.text = "フレンドがいません。";
        textHolder.gameObject.SetActive(RuntimeData.friends.Length == 0);
        scroll.Initialize(RuntimeData.friends.Select(_ => new ItemDataBase()).ToList());
    }

    private void CreateOneItem(UIScrollItemBase item)
    {
        var friend = RuntimeData.friends[item.MyIndex];
        ((UIItemListFriend)item).SetupFriend(friend.nickname, friend.iconId);
    }

    /// <summary>
    /// Shows the friend's details on the player detail screen.
    /// </summary>
    private void OnClickItem(int index)
    {
        var friend = RuntimeData.friends[index];
        var screenManager = ScreenManager.Instance;
        var garage = friend.garage;
        screenManager.playerDetailScreen.SetActive(true);
        screenManager.playerDetailScreen.GetComponent<PlayerInformationController>().SetupData(false, friend.nickname, friend.iconId,
            0, 0, friend.introduction, friend.userId, 0, friend.rankId,
            garage != null ? garage.useAvatarId : 0, garage != null ? garage.useBicycleId : 0,
            garage != null ? garage.bicycleFrameColor : "string", friend.gender);
        screenManager.OpenFriendScreen(false);
    }

    /// <summary>
    /// Fetches the requests again first: one sent from the search or a player's card while this
    /// screen stayed enabled is in the list that opens.
    /// </summary>
    private async UniTask OpenRequests(bool isRequestToOtherPlayer)
    {
        await UpdateFriendRequest();
        ScreenManager.Instance.OpenRequestFriendScreen(true, isRequestToOtherPlayer);
        ScreenManager.Instance.OpenFriendScreen(false);
    }
}
