using System;
using System.Globalization;
using UniRx.Async;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The detail panel of the focused share ride: its settings, its registered players, and the buttons
/// to register, cancel a registration or enter the lobby. A user may hold at most
/// MAX_REGISTERED_RIDES registrations, and a ride takes at most its maxPlayer players.
/// </summary>
public class SRCourseDetail : MonoBehaviour
{
    public const int MAX_REGISTERED_RIDES = 3;

    public UIScrollBase scrollPlayer;
    public Text numberPlayer;

    [SerializeField] private Text txtTitle;
    [SerializeField] private Text txtDescription;
    [SerializeField] private Text txtCourseName;
    [SerializeField] private Text txtHostName;
    [SerializeField] private Text txtStartTime;
    [SerializeField] private Text txtDistance;
    [SerializeField] private Text txtVideoTime;
    [SerializeField] private Text txtParticipant;
    [SerializeField] private Text txtVoiceChat;
    [SerializeField] private Button btnRegister;
    [SerializeField] private Button btnCancelRegister;
    [SerializeField] private Button btnJoinLobby;
    [SerializeField] private Button btnClose;

    /// <summary>
    /// Raised by the lobby button; the share-ride screen connects to the ride's lobby.
    /// </summary>
    public event Action OnJoinLobbyClicked;

    private MapFreeRideScreen shareRideScreenCache;
    private bool isBusy;

    /// <summary>
    /// The share-ride screen this panel belongs to.
    /// </summary>
    private MapFreeRideScreen shareRideScreen => shareRideScreenCache != null
        ? shareRideScreenCache
        : shareRideScreenCache = GetComponentInParent<MapFreeRideScreen>(true);

    private void Awake()
    {
        // The player list is filled by the share-ride screen, maybe before this panel first shows.
        scrollPlayer.OnCreateOneItem = CreatePlayerItem;
    }

    private void Start()
    {
        btnRegister.onClick.AddListener(() => OnRegister().Forget());
        btnCancelRegister.onClick.AddListener(() => OnCancelRegister().Forget());
        btnJoinLobby.onClick.AddListener(() => OnJoinLobbyClicked?.Invoke());
        btnClose.onClick.AddListener(DisableDetailPanel);
    }

    public void InitSRCourseDetail(ShareRideCourse shareRide)
    {
        if (shareRide == null)
        {
            return;
        }

        txtTitle.text = shareRide.title ?? "";
        txtDescription.text = shareRide.description ?? "";
        txtCourseName.text = shareRide.course?.name ?? "";
        txtHostName.text = "ホスト名 : " + (shareRide.userHost?.nickname ?? "");
        txtStartTime.text = DateTime.Parse(shareRide.startAt, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind)
            .ToLocalTime().ToString("MM月dd日 HH:mm");
        if (shareRide.course != null)
        {
            txtDistance.text = MyUtils.FormatCourseLength(shareRide.course.totalDistance);
            txtVideoTime.text = MyUtils.ConvertSecoundToTime(shareRide.course.videoTime, true);
        }
        txtParticipant.text = $"最低 {shareRide.minPlayer}人 / 上限 {shareRide.maxPlayer}人";
        txtVoiceChat.text = shareRide.isActiveVoiceChat ? "あり" : "なし";
    }

    /// <summary>
    /// The host has the lobby only (a hosted ride is dissolved from its edit page). A registered user
    /// has cancel and the lobby. Anyone else has register, which checks the limits when pressed.
    /// </summary>
    public void CheckButtonCondition()
    {
        var shareRide = RuntimeData.currentFocusShareRide;
        if (shareRide == null)
        {
            btnRegister.gameObject.SetActive(false);
            btnCancelRegister.gameObject.SetActive(false);
            btnJoinLobby.gameObject.SetActive(false);
            return;
        }

        var isHost = shareRide.hostId == RuntimeData.user.info.userId;
        var isRegistered = !isHost && shareRide.isUserJoined;
        btnRegister.gameObject.SetActive(!isHost && !isRegistered);
        btnCancelRegister.gameObject.SetActive(isRegistered);
        btnJoinLobby.gameObject.SetActive(isHost || isRegistered);
    }

    /// <summary>
    /// A row of the registered players, in the order the share-ride screen loaded them; the host is
    /// marked.
    /// </summary>
    private void CreatePlayerItem(UIScrollItemBase item)
    {
        var row = (UIItemListPlayer)item;
        var players = shareRideScreen.m_sharePlayerList;
        if (row.MyIndex >= players.Count)
        {
            return;
        }

        var player = players[row.MyIndex].playerInfo;
        var shareRide = RuntimeData.currentFocusShareRide;
        row.SetupPlayer(player.userId, player.nickname, player.iconId, player.iconUrl, player.introduction,
            shareRide != null && player.userId == shareRide.hostId,
            player.userId == RuntimeData.user.info.userId);
    }

    public void DisableDetailPanel()
    {
        gameObject.SetActive(false);
    }

    private async UniTask OnRegister()
    {
        var shareRide = RuntimeData.currentFocusShareRide;
        if (isBusy || shareRide == null)
        {
            return;
        }

        if (RuntimeData.shareRideInfo.registedCount >= MAX_REGISTERED_RIDES)
        {
            UIPopupManager.CreatePopup<UIPopupBase>($"予約できるシェアライドは{MAX_REGISTERED_RIDES}つまでです。").SetTitle("シェアライド予約");
            return;
        }

        isBusy = true;
        try
        {
            // The count is read again, as other players may have registered since the list loaded.
            var players = await Networking.Api.Courses.GetShareRidePlayer(shareRide.id);
            if (players != null && players.Length >= shareRide.maxPlayer)
            {
                UIPopupManager.CreatePopup<UIPopupBase>("参加上限人数に達しているため予約できません。").SetTitle("シェアライド予約");
                return;
            }

            StartCoroutine(shareRideScreen.ShowQuickLoad());
            await shareRideScreen.RegisterSR();
        }
        finally
        {
            isBusy = false;
        }
    }

    private async UniTask OnCancelRegister()
    {
        if (isBusy || RuntimeData.currentFocusShareRide == null)
        {
            return;
        }

        isBusy = true;
        try
        {
            StartCoroutine(shareRideScreen.ShowQuickLoad());
            await shareRideScreen.CancelRegisterSR();
        }
        finally
        {
            isBusy = false;
        }
    }
}
