/*
 * Drives the course map screen for free rides and share rides, where a host may hold one share
 * ride and a user can register for rides, cancel a registration or join a ride's lobby. OnEnable
 * hooks the room events and loads the list: GetShareRideInfos fetches the user's registrations and
 * all share rides, and SortShareRideSpec orders them hosted first, then registered, then the rest.
 * It then looks up each host and hands the list to ShareRideInitData. Joining runs OnClickJoinSR,
 * then the lobby connection and OnLobbyRoomReady, then OnGameRoomReady and JoinGame, which loads
 * GameScene. State is shared through RuntimeData, mainly currentFocusShareRide and shareRideInfo
 * counts, and through isLoadingTransit, which guards the loading overlay's fade-out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UniRx.Async;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using jp.co.galvivio.Application.RoomManagement;
using static Networking.Api;

public class MapFreeRideScreen : CourseMapScreen
{
    /// <summary>
    /// Loading overlay. AutoHideLoading checks its CanvasGroup alpha, HideQuickLoad resets its
    /// Image to black after fading, and OnDisable makes it fully opaque again.
    /// </summary>
    [SerializeField] public GameObject loading;

    [SerializeField] private CreateShareRideController _createShareRideController;

    [SerializeField] private Button btnCreateSR;
    [SerializeField] private Button btnEditSR;
    bool hasDownloadCourse = false;
    [SerializeField] private SRCourseDetail _srCourseDetail;

    [SerializeField] private ScreenManager _screenManager;
    [SerializeField] private JoinShareRideController _joinShareRideController;

    bool canJoin = false;

    [SerializeField] private TemplateScreen templateScreen;
    [SerializeField] public Text txtRegistedCount;
    [SerializeField] public Text txtHostCount;
    [SerializeField] GameObject body;
    [SerializeField] GameObject header;
    [SerializeField] GameObject ListCourseSR;
    /// <summary>
    /// Set only by UpdateUI: true while the host has no hosted share ride, and read by
    /// OnClickCreateSR to allow or refuse creation.
    /// </summary>
    bool canCreate = false;
    bool isLoadingTransit = false;

    /// <summary>
    /// Cleared when a join starts and in InitUI, and set once the lobby room reports ready.
    /// </summary>
    bool _canJoinPrepareSR = false;

    [SerializeField] Color _disableColor;
    [SerializeField] Color _activeColor;

    public bool CanJoinPrepareSR {
        get => _canJoinPrepareSR;
        set => _canJoinPrepareSR = value;
    }

    [SerializeField] private GameObject popUpCreateSucceed;

    /// <summary>
    /// The two room subscriptions are removed again in OnDisable, so handlers do not pile up over
    /// enable cycles. Clearing btnBack first leaves exactly one OnBackBtnClick listener.
    /// </summary>
    private void OnEnable() {
        RoomManager.OnGameRoomReady  += OnGameRoomReady;
        RoomManager.OnLobbyRoomReady += OnLobbyRoomReady;
        ListSRInit();
        btnBack.onClick.RemoveAllListeners();
        btnBack.onClick.AddListener(OnBackBtnClick);
    }

    /// <summary>
    /// Keeps the course ID from before the reload so it can detect a change. For example, 12 before
    /// and 15 after tells the join controller that the host switched courses; an equal ID does
    /// nothing more.
    /// </summary>
    public override async UniTask UpdateCourseWhenHostEdit() {
        var oldCourseID = RuntimeData.courseInfo.ID;
        await ReloadCourseInfo();
        Debug.LogError("------------ Old Course = " + oldCourseID + "    New Course = " + RuntimeData.courseInfo.ID);
        if (!oldCourseID.Equals(RuntimeData.courseInfo.ID))
        {
            _joinShareRideController.LogicWhenPlayerReadyButHostEditChangeCourse();
        }
    }

    /// <summary>
    /// isActive is not used; every call just reloads the share ride list.
    /// </summary>
    public void ShowMenuShareRide(bool isActive)
    {
        ListSRInit();
    }

    /// <summary>
    /// Refreshes from the server before showing the popup, then re-sorts by start time with up set
    /// to true.
    /// </summary>
    public async Task ShowCreateSucceed() {
        await RefreshShareRideInfos();
        popUpCreateSucceed.SetActive(true);
        SortStartTime(true);
    }

    public void HideJoinPanel() {
        _joinShareRideController.HideJoinPanel();
        
    }

    public void ShowDetailShareRide(bool isActive) {
        detailShareRideCanvas.gameObject.SetActive(isActive);
        _srCourseDetail.CheckButtonCondition();
        ScreenManager.Instance.OpenDetailShareRide(isActive);
    }

    /// <summary>
    /// Called once from Start. The listeners are added without removing old ones, so a second call
    /// would make each click fire twice.
    /// </summary>
    private void InitUI() {
        btnCreateSR.onClick.AddListener(OnClickCreateSR);
        btnEditSR.onClick.AddListener(OnClickEditSR);
        CanJoinPrepareSR = false;
    }

    /// <summary>
    /// Must run after SortShareRideSpec has written hostCount. A non-host sees neither button. For
    /// a host, hostCount 1 enables Edit and blocks Create, while hostCount 0 disables Edit and
    /// allows Create.
    /// </summary>
    public void UpdateUI()
    {
        if (!RuntimeData.user.info.isHost)
        {
            btnCreateSR.gameObject.SetActive(false);
            btnEditSR.gameObject.SetActive(false);
        }
        else
        {
            if (RuntimeData.shareRideInfo.hostCount >= 1)
            {
                btnEditSR.interactable = true;
                canCreate = false;
            }
            else
            {
                btnEditSR.interactable = false;
                canCreate = true;
            }
        }
    }
    public void ListSRInit() {
        // Safety timer: if no fade-out has hidden the overlay within five seconds, AutoHideLoading
        // does it.
        StartCoroutine(AutoHideLoading());
        Debug.Log("Initial share ride list");
        categorySortManager.ResetAll();
        // Fire-and-forget: the method returns before the list has loaded.
        GetShareRideInfos().Forget();
    }

    private IEnumerator AutoHideLoading()
    {
        yield return new WaitForSeconds(5f);
        // Only an overlay that is still fully opaque (alpha exactly 1) is hidden; a partly faded
        // one is left to its own fade.
        if (loading.GetComponent<CanvasGroup>().alpha == 1)
        {
            yield return HideQuickLoad();
        }
    }
    private void OnClickCreateSR()
    {
        // Refuses creation while the host already owns a ride, matching the "/1" host limit shown
        // by SortShareRideSpec.
        if (!canCreate)
        {
            UIPopupManager.CreatePopup<UIPopupBase>(
            "シェアライドは1つのみ作成できます。\n新しく作成するときは既存のシェアライドを削除してください。",
            null).SetTitle("シェアライド作成上限");
            return;
        }
        _createShareRideController.ShowPanelCreateSR();
    }

    private void OnClickEditSR()
    {
        Debug.LogError("OnClickEditSR");
        _createShareRideController.ShowPanelEditSR(null);
        // Edit is opened with null, and ListCourseSR is recorded afterwards as the screen to
        // return to.
        _createShareRideController.beforeScene = ListCourseSR;
    }

    /// <summary>
    /// Needs a focused share ride, since Start resets RuntimeData.currentFocusShareRide to null. A
    /// ride with id 42 connects to room "SHARE_RIDE_LOBBY_42", and the join panel appears only once
    /// OnLobbyRoomReady fires.
    /// </summary>
    public void OnClickJoinSR()
    {
        StartCoroutine(FadeController.Instance.ScreenFadeIn(loading, 0));
        CanJoinPrepareSR = false;
        var room = "SHARE_RIDE_LOBBY_" + RuntimeData.currentFocusShareRide.id.ToString();
        var param = new Dictionary<string, object>();
        param.Add("userId", RuntimeData.user.info.userId);
        RoomManager.QuickConnect(room, param, Room.LOBBY_ROOM);
    }

    private void OnLobbyRoomReady() {
        var room = "SHARE_RIDE_LOBBY_" + RuntimeData.currentFocusShareRide.id.ToString();
        Debug.Log("<color=green>LOBBY CONNECTED: " + room + "</color>");
        _joinShareRideController.ShowPanelJoinSR();
        // Hides the detail canvas so the join panel opened just before it is the one in view.
        detailShareRideCanvas.gameObject.SetActive(false);

        CanJoinPrepareSR = true;
    }

    /// <summary>
    /// The server response is not inspected. The local flag is cleared, the list is refetched, and
    /// the focused ride is located by id so its course can be reloaded at that index. If the ride
    /// is absent, index ends equal to the list count.
    /// </summary>
    public async UniTask CancelRegisterSR()
    {
        var res = await Networking.Api.ShareRide.LeaveShareRide(RuntimeData.currentFocusShareRide.id);
        RuntimeData.currentFocusShareRide.isUserJoined = false;
        await RefreshShareRideInfos();
        int index = 0;
        foreach (var srInfo in shareRideInfos)
        {
            if (srInfo.id == RuntimeData.currentFocusShareRide.id)
            {
                // Refetched entries are new objects, so the flag is written again on the matching
                // entry as well as on the focused one.
                srInfo.isUserJoined = false;
                break;
            }
            index++;
        }
        await LoadShareRideCourse(index);
        await HideQuickLoad();
    }

    /// <summary>
    /// Mirror of CancelRegisterSR: joins on the server, marks the focused ride and its refetched
    /// entry as joined, reloads that course and hides the overlay.
    /// </summary>
    public async UniTask RegisterSR()
    {
        var res = await Networking.Api.ShareRide.JoinShareRide(RuntimeData.currentFocusShareRide.id);
        RuntimeData.currentFocusShareRide.isUserJoined = true;
        await RefreshShareRideInfos();
        int index = 0;
        foreach (var srInfo in shareRideInfos)
        {
            if (srInfo.id == RuntimeData.currentFocusShareRide.id)
            {
                srInfo.isUserJoined = true;
                break;
            }
            index++;
        }
        await LoadShareRideCourse(index);
        await HideQuickLoad();
    }

    public IEnumerator ShowQuickLoad() {
        yield return FadeController.Instance.ScreenFadeIn(loading, 0);
    }

    public IEnumerator HideQuickLoad()
    {

        // The flag is cleared in the fade-out callback, and in OnDisable, which stops the fade, so
        // calls made while a fade is running are ignored.
        if (isLoadingTransit) yield break;
        isLoadingTransit = true;
        // The callback runs only when the fade completes. It restores the overlay colour and
        // clears the guard so the next HideQuickLoad can run.
        yield return (FadeController.Instance.ScreenFadeOut(
            loading, true, 0,
            () =>
            {
                loading.GetComponent<Image>().color = new Color(0, 0, 0);
                isLoadingTransit = false;
            })
        );
    }

    private void ToggleNameChange()
    {
    }

    private void ToggleTimeChange()
    {
    }

    /// <summary>
    /// Releases the room events and the fade guard, closes the garage and device popups if
    /// ScreenManager still exists, and leaves the lobby. It leaves the overlay active and opaque so
    /// the next showing starts covered.
    /// </summary>
    private void OnDisable() {
        RoomManager.OnGameRoomReady  -= OnGameRoomReady;
        RoomManager.OnLobbyRoomReady -= OnLobbyRoomReady;
        isLoadingTransit = false;

        if (ScreenManager.Instance) {
            ScreenManager.Instance.OpenGarageScreen(false);
            ScreenManager.Instance.OpenConnectDevicePopup(false);
        }

        Debug.Log("Out");
        RoomManager.LeaveLobby();
        loading.SetActive(true);
        loading.GetComponent<CanvasGroup>().alpha = 1;
        Destroy(this.gameObject.GetComponent<CanvasGroup>());
    }

    /// <summary>
    /// Runs on a game room connection; the scene switch itself is delayed in JoinGame.
    /// </summary>
    private void OnGameRoomReady() {
        Debug.Log("CONNECT SERVER SUCCESS!");

        StartCoroutine(JoinGame());
    }

    private IEnumerator JoinGame() {
        // Removes any open popup first, so none is left over the game scene.
        if (UIPopupManager._isShowPopup)
        {
            Destroy(UIPopupManager.Instance.
                GetComponentInChildren<UIPopupBase>().gameObject);
            UIPopupManager._isShowPopup = false;
        }
        
        // Waits one second before setting up the player and sending READY.
        yield return new WaitForSeconds(1f);
        // Demo mode is chosen whenever no BLE device is connected.
        BLEManager.Instance.IsDemo = BLEManager.Instance.connectedDevices.Count == 0;
        PlayerManager.Instance.IsGhostRacingMode = false;
        PlayerManager.Instance.IsRacingWithNPC = false;
        PlayerManager.Instance.IndexAvatarLocal = RuntimeData.user.info.garage.useAvatarId;
        PlayerManager.Instance.IndexBicycleLocal = RuntimeData.user.info.garage.useBicycleId;
        PlayerManager.Instance.IndeHelmetLocal = RuntimeData.user.info.garage.useHelmetId;
        PlayerManager.Instance.BicycleColorLocal = RuntimeData.user.info.garage.bicycleFrameColor;
        PlayerManager.Instance.BikerGender = RuntimeData.user.info.gender;

        // Saves the garage choices to PlayerPrefs as well as to PlayerManager.
        PlayerPrefs.SetInt("SELECTED_AVATAR", RuntimeData.user.info.garage.useAvatarId);
        PlayerPrefs.SetInt("SELECTED_BICYCLE", RuntimeData.user.info.garage.useBicycleId);
        PlayerPrefs.SetString("BICYCLE_COLOR", RuntimeData.user.info.garage.bicycleFrameColor);
        PlayerPrefs.Save();

        // READY goes to the game room before the scene load, in the same frame.
        RoomManager.Instance.GameRoom.Send(RoomConfig.SyncMessage.READY.ToString());
        SceneManager.LoadScene("GameScene");
    }

    private void Disconnect() {
        PlayerManager.Instance.ClearData();
    }

    protected override void Start() {
        // Clears the focus before base.Start runs, so nothing starts with a ride selected from an
        // earlier visit.
        RuntimeData.currentFocusShareRide = null;
        base.Start();
        InitUI();
        
        // The detail canvas's join button routes to OnClickJoinSR.
        detailShareRideCanvas.OnJoinLobbyClicked += OnClickJoinSR;
    }

    private async UniTask GetFreeRideInfos() {
        var res = await Networking.Api.PlayMode.GetFreeRideMode();
        if (res != null)
            freeRideInfos = new List<Course>(res);
        else
            freeRideInfos = new List<Course>();
        InitData();
    }

    public override async UniTask GetShareRideInfos() {
        Debug.LogError("GetShareRideInfos: =========== ");
        // The calls run one after another: the user's registrations, then all rides. Then each
        // host is looked up with its own awaited request, so N rides cost N further round trips in
        // series.
        var srInfoUser = await Networking.Api.PlayMode.GetShareRideUserId(RuntimeData.user.info.userId);
        var shareRideInfos = await Networking.Api.PlayMode.GetShareRideMode();
        var listAfterSort = SortShareRideSpec(srInfoUser, shareRideInfos);
        foreach (var item in listAfterSort)
        {
            var s = await Networking.Api.User.SearchPlayerById(item.hostId);
            item.userHost = s;
        }

        this.shareRideInfos.Clear();
        if (shareRideInfos != null) {
            this.shareRideInfos = new List<ShareRideCourse>(listAfterSort);

        }
        else {
            this.shareRideInfos = new List<ShareRideCourse>();
        }
        // With no rides, the overlay is hidden here directly.
        if (this.shareRideInfos.Count == 0)
        {
            StartCoroutine(HideQuickLoad());
        }
        ShareRideInitData();
    }
    /// <summary>
    /// Same fetch and ordering as GetShareRideInfos, but it keeps the current selection valid.
    /// Share ride data is cleared when the list comes back empty, or when the focused ride is no
    /// longer in it. It ends with ShareRideRefreshData instead of ShareRideInitData.
    /// </summary>
    public async UniTask RefreshShareRideInfos()
    {
        Debug.LogError("RefreshShareRideInfos: =========== ");
        var srInfoUser = await Networking.Api.PlayMode.GetShareRideUserId(RuntimeData.user.info.userId);
        var shareRideInfos = await Networking.Api.PlayMode.GetShareRideMode();
        var listAfterSort = SortShareRideSpec(srInfoUser, shareRideInfos);
        foreach (var item in listAfterSort)
        {
            var s = await Networking.Api.User.SearchPlayerById(item.hostId);
            item.userHost = s;
        }

        this.shareRideInfos.Clear();
        if (shareRideInfos != null)
        {
            this.shareRideInfos = new List<ShareRideCourse>(listAfterSort);

        }
        else
        {
            this.shareRideInfos = new List<ShareRideCourse>();
        }
        if (this.shareRideInfos.Count == 0)
        {
            ClearShareRideData();
        }
        else
        {
            if (RuntimeData.currentFocusShareRide != null)
            {
                // All is true when no returned ride has the focused id, meaning the focused ride
                // was removed.
                if (this.shareRideInfos.All(x => x.id != RuntimeData.currentFocusShareRide.id))
                {
                    ClearShareRideData();
                }
                
            }
        }
        ShareRideRefreshData();
    }

    /// <summary>
    /// Needs a focused ride; that ride is marked joined and its course loaded by list index without
    /// awaiting.
    /// </summary>
    public void ReloadCourse() {
        int index = 0;
        foreach (ShareRideCourse item in shareRideInfos)
        {
            if (item.id == RuntimeData.currentFocusShareRide.id)
            {
                item.isUserJoined = true;
                break;
            }
            index++;
        }
        LoadShareRideCourse(index).Forget();
    }

    public void SortFreeRideName(bool up = false) {
        SortName s = new SortName();
        s.up = up;
        // Not a copy: freeRideInfos itself is sorted in place before the scroll is rebuilt.
        List<Course> sortedList = freeRideInfos;
        sortedList.Sort(s);
        SetDataAfterSort(sortedList);
    }

    public void SortFreeRideTime(bool up = false) {
        SortTime t = new SortTime();
        t.up = up;
        List<Course> sortedList = freeRideInfos;
        sortedList.Sort(t);
        SetDataAfterSort(sortedList);
    }

    /// <summary>
    /// Destroys the existing scroll items and empties the list before InitData builds rows in the
    /// new order.
    /// </summary>
    private void SetDataAfterSort(List<Course> listSort) {
        foreach (var item in scroll.ListItems) {
            Destroy(item.gameObject);
        }

        scroll.ListItems.Clear();
        InitData(listSort);
    }
    public void SortShareRideName(bool up = false)
    {
        SortShareName s = new SortShareName();
        s.up = up;
        // Sorts shareRideInfos in place. SetDataAfterSortShareRide then moves hosted rides back to
        // the front.
        List<ShareRideCourse> sortedList = shareRideInfos;
        sortedList.Sort(s);
        Debug.Log("sorting based on name 111: " + sortedList.Count);
        SetDataAfterSortShareRide(sortedList);
    }

    public void SortShareRideTime(bool up = false)
    {
        SortShareTime t = new SortShareTime();
        t.up = up;
        List<ShareRideCourse> sortedList = shareRideInfos;
        sortedList.Sort(t);
        SetDataAfterSortShareRide(sortedList);
    }

    public void SortStartTime(bool up)
    {
        SortShareStartTime x = new SortShareStartTime();
        x.up = up;
        List<ShareRideCourse> sortedList = shareRideInfos;
        sortedList.Sort(x);
        SetDataAfterSortShareRide(sortedList);
    }

    /// <summary>
    /// Builds the display order: the user's own hosted rides first, then rides the user registered
    /// for by earliest start, then all others in server order. It also updates the host and
    /// registration counters, hostedShareRide and the buttons. Example: rides A (hosted by the
    /// user), B (registered, starts 10:00), C, and D (registered, starts 09:00) give A, D, B, C,
    /// with host count 1 and registrations 2.
    /// </summary>
    private List<ShareRideCourse> SortShareRideSpec(ShareRideCourse[] srInfoUser, ShareRideCourse[] shareRideInfos) {
        List<ShareRideCourse> ListSort;
        List<ShareRideCourse> ListSrUser;
        if (shareRideInfos != null)
        {
            ListSort = new List<ShareRideCourse>(shareRideInfos);

        }
        else
        {
            ListSort = new List<ShareRideCourse>();
        }

        if (srInfoUser != null)
        {
            ListSrUser = new List<ShareRideCourse>(srInfoUser);

        }
        else
        {
            ListSrUser = new List<ShareRideCourse>();
        }

        List<ShareRideCourse> rSort = new List<ShareRideCourse>();
        int indexHost = 0;
        int indexUserReg = 0;

        // Resets every flag so only the matches below end up marked as joined.
        ListSort.ForEach(item =>
        {
            item.isUserJoined = false;
        });

        List<ShareRideCourse> listFoundHost = new List<ShareRideCourse>();
        listFoundHost = ListSort.Where(x => x.hostId == RuntimeData.user.info.userId).ToList();

        listFoundHost.ForEach(item => {
            ListSort.Remove(item);
            item.isUserJoined = true;
        });

        // Appended, not replaced, so ids from earlier calls stay in hostCoursesId.
        RuntimeData.shareRideInfo.hostCoursesId.AddRange(listFoundHost.Select(x => x.id).ToList());
        rSort.AddRange(listFoundHost);
        RuntimeData.hostedShareRide = listFoundHost.FirstOrDefault();
        indexHost = listFoundHost.Count;
        txtHostCount.text = "ホスト数 " + indexHost.ToString() + "/1";
        RuntimeData.shareRideInfo.hostCount = indexHost;

        List<ShareRideCourse> listFoundJoin = new List<ShareRideCourse>();
        // A ride counts as registered when its id appears in the user's list. startAt is parsed
        // with DateTime.Parse and converted to UTC; a value that cannot be parsed throws here.
        listFoundJoin = ListSort.Where(x => ListSrUser.Any(y => y.id == x.id)).ToList();
        listFoundJoin.Sort((x, y) => {
            DateTime dateX = DateTime.Parse(x.startAt).ToUniversalTime();
            DateTime dateY = DateTime.Parse(y.startAt).ToUniversalTime();
            return DateTime.Compare(dateX, dateY);
        });

        listFoundJoin.ForEach(item => {
            ListSort.Remove(item);
            item.isUserJoined = true;
        });
        rSort.AddRange(listFoundJoin);
        indexUserReg = listFoundJoin.Count;
        txtRegistedCount.text = "予約数 " + indexUserReg.ToString() + "/3";
        RuntimeData.shareRideInfo.registedCount = indexUserReg;

        // RemoveAt(i) followed by --i keeps i at 0, so each pass moves the current head across.
        // The leftover rides reach rSort in their original order.
        for (int i = 0; i < ListSort.Count; i++) {
            ListSort[i].isUserJoined = false;
            rSort.Add(ListSort[i]);
            ListSort.RemoveAt(i);
            --i;
        }
        UpdateUI();
        return rSort;
    }

    /// <summary>
    /// Splits the sorted list into own-hosted and other rides, keeping the sorted order within each
    /// part, and hosted rides go first. Each scroll row is then found by course ID, moved to the
    /// end in list order and given its new index. For example, a sorted list B, A(own), C becomes
    /// A, B, C.
    /// </summary>
    private void SetDataAfterSortShareRide(List<ShareRideCourse> listSort) {
        Debug.LogError("SetDataAfterSortShareRide: =========== ");
        List<ShareRideCourse> hostList = new List<ShareRideCourse>();
        List<ShareRideCourse> joinList = new List<ShareRideCourse>();
        foreach (ShareRideCourse item in listSort)
        {
            if (item.IsOwnHost)
            {
                hostList.Add(item);
            }
            else {
                joinList.Add(item);
            }
        }

        hostList.AddRange(joinList);
        shareRideInfos = hostList;
        // Without a scroll, only the list order changes and no rows are touched.
        if (!scroll) return;
        for (int i = 0; i < shareRideInfos.Count; ++i) {
            var item = scroll.ListItems.FirstOrDefault(
                        x => (x as UIItemListCourse).GetCourseID() == shareRideInfos[i].id);
            item.transform.SetAsLastSibling();

            item.SetData(item.CurrentData, i);
        }
    }

}
