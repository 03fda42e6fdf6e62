/*
 * Listens for notifications from the world room and routes each one by its type string to the
 * screens that need refreshing: share-ride lists and panels, the course count, or an event or race
 * invitation popup. OnEnable subscribes ShowNotification to WorldRoom.OnRecivedNotification, and
 * OnDisable unsubscribes when the room still exists. Share-ride cases act only when
 * RoomManager.mode is 6 and the static IsLockShareRide flag is false; Start clears that flag and
 * OnDestroy sets it. For EVENT_OPEN or RACE_OPEN matching a registered item, the popup animates
 * in, course data is downloaded into RuntimeData, and the buttons are wired to join a game room
 * through RoomManager.QuickConnect, either as a demo or with BLE devices.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Networking;
using System;
using jp.co.galvivio.Application.RoomManagement;
using FlatBuffers;
using System.IO;
using UnityEngine.EventSystems;
using UniRx;
using UniRx.Async;

public class NotificationDetection : MonoBehaviour
{
    /// <summary>
    /// Raised with the raw JSON body of every SHARE_RIDE_UPDATE notification, before the mode and
    /// lock checks, so subscribers hear of it even when this component's own share-ride handling is
    /// skipped.
    /// </summary>
    public Action<string> OnSharerideUpdate;

    [SerializeField] Button BtnStartRace;
    [SerializeField] Button BtnStartDevice;
    [SerializeField] GameObject loading;
    [SerializeField] Text overviewText;
    [SerializeField] GameObject eventScreen;
    [SerializeField] GameObject raceScreen;
    [SerializeField] Button btnJoinEvent;
    [SerializeField] Button btnClose;
    [SerializeField] Text headerText;
    [SerializeField] Button btnDemo;
    /// <summary>
    /// Static, so it is shared by every instance. While it is true, the mode-6 share-ride cases
    /// return early without touching any screen.
    /// </summary>
    public static bool IsLockShareRide = false;
    /// <summary>
    /// Optional. When it is set and still downloading, joining a room cancels that download first.
    /// </summary>
    [HideInInspector]
    public DownloadScreen downloadScreen;
    // Start is called before the first frame update
    void Start()
    {
        // Closing hides each of the two screens only if its CanvasGroup is already fully
        // transparent, so a screen that is still visible stays active. The mode is reset to 0 in
        // every case.
        btnClose.onClick.AddListener(() => {
            if (eventScreen.GetComponent<CanvasGroup>().alpha == 0)
            {
                eventScreen.SetActive(false);
            }
            if (raceScreen.GetComponent<CanvasGroup>().alpha == 0)
            {
                raceScreen.SetActive(false);
            }
            jp.co.galvivio.Application.RoomManagement.RoomManager.mode = 0;
        });

        IsLockShareRide = false;
    }

    private void OnEnable()
    {
        // Subscribed on every enable and removed in OnDisable, so a disabled component receives no
        // notifications.
        jp.co.galvivio.Application.RoomManagement.SingletonMonoBehaviour<jp.co.galvivio.Application.RoomManagement.RoomManager>.Instance.WorldRoom.OnRecivedNotification += ShowNotification;
    }

    private void OnDisable()
    {
        // The null checks let teardown go ahead when RoomManager or its WorldRoom has already been
        // destroyed.
        if (jp.co.galvivio.Application.RoomManagement.RoomManager.Instance != null && jp.co.galvivio.Application.RoomManagement.RoomManager.Instance.WorldRoom != null)
        {
            jp.co.galvivio.Application.RoomManagement.RoomManager.Instance.WorldRoom.OnRecivedNotification -= ShowNotification;
        }
    }

    /// <summary>
    /// Declared async void so it can be attached as an event handler; only the SHARE_RIDE_REMOVE
    /// branch awaits anything. Null notifications are ignored, and unknown types are logged as
    /// errors and otherwise dropped.
    /// </summary>
    public async void ShowNotification(Notification noti)
    {
        if (noti == null)
            return;
        Debug.Log("Notification in " + RuntimeData.currentMode + " | Common = " + RuntimeData.user.type + " | noti_type = " + noti.type + " | noti_body = " + noti.body);
        switch (noti.type)
        {
            // Player join room SR
            case "PLAYER_JOIN":
                // Mode 6 gates all share-ride handling; in any other mode this notification is
                // ignored.
                if (jp.co.galvivio.Application.RoomManagement.RoomManager.mode == 6)
                {
                    // Check nếu như đã ở trang tạo Shareride thì bỏ qua update shareride
                    if (IsLockShareRide)
                        return;
                    // The body is parsed only for its shareRideId, which is used when no join
                    // panel is open.
                    var notiInfo = ConvertToSRPlayerInfo(noti.body);
                    Debug.Log("<color=cyan>ON PLAYER JOIN " + notiInfo.ToString() + "</color>");

                    var controllerJoin = FindObjectOfType<JoinShareRideController>();
                    // If the user is inside a share-ride join panel, that panel refreshes its
                    // registrations. Otherwise the map screen, if present, reloads the player list
                    // of the ride named in the notification.
                    if (controllerJoin != null && controllerJoin.CheckJoinSR())
                    {
                        controllerJoin.UpdatePlayerRegister();
                    }
                    else
                    {
                        var controller = FindObjectOfType<MapFreeRideScreen>();
                        if (controller != null)
                        {
                            controller.UpdateListPlayerSR(notiInfo.shareRideId);
                        }
                    }
                }
                break;
            // on sr is create hoặc update
            case "SHARE_RIDE_REFRESH":
                if (jp.co.galvivio.Application.RoomManagement.RoomManager.mode == 6)
                {
                    // Check nếu như đã ở trang tạo Shareride thì bỏ qua update shareride
                    if (IsLockShareRide)
                        return;
                    Debug.Log("<color=cyan>ON SHARERIDE REFRESH</color>");
                    var controllerJoin = FindObjectOfType<JoinShareRideController>();
                    if (controllerJoin != null && controllerJoin.CheckJoinSR())
                    {
                        controllerJoin.UpdatePlayerRegister();
                    }
                    else
                    if (RuntimeData.currentFocusShareRide != null)
                    {
                        var controller = FindObjectOfType<MapFreeRideScreen>();
                        if (controller != null)
                        {
                            controller.UpdateListPlayerSR(RuntimeData.currentFocusShareRide.id);
                        }
                    }
                }
                break;
            // --------on course create, update, delete-----------
            case "COURSE_CREATE":
            case "COURSE_UPDATE":
            case "COURSE_DELETE":
                // reset course list GetCourseCount
                var initData = FindObjectOfType<InitData>();
                // Any course change just triggers a recount through InitData. Forget runs the
                // UniTask without awaiting it, and the case does nothing if no InitData is in the
                // scene.
                if (initData) initData.GetCourseCount().Forget();
                break;
            // -------on invite for all user
            case "EVENT_OPEN":
                var noEvent = ConvertToCourseInfo(noti.body);
                // The focused course is replaced even when the event is not one the user
                // registered for.
                RuntimeData.curentFocusCourse = noEvent;
                if (RuntimeData.registeredEvents != null && noEvent != null)
                {
                    foreach (var temp in RuntimeData.registeredEvents)
                    {
                        // Only events in the user's registered list show the popup. The first id
                        // match configures it and ends the loop.
                        if (temp.id == noEvent.id)
                        {
                            this.overviewText.text = temp.overview ?? "";
                            GetComponent<Animator>().SetTrigger("In");
                            GetComponent<Timer>().TimerOn = true;

                            // LoadCourseData runs without being awaited, so the join buttons below
                            // are wired and can be pressed before the download finishes.
                            LoadCourseData(noEvent).Forget();
                            BtnAddListener(noti);

                            btnDemo.gameObject.SetActive(true);


                            btnJoinEvent.gameObject.SetActive(true);

                            // Listeners are cleared before new ones are added, so repeated
                            // notifications don't stack handlers that would join more than once
                            // per click.
                            btnDemo.onClick.RemoveAllListeners();
                            btnJoinEvent.onClick.RemoveAllListeners();

                            this.btnDemo.onClick.AddListener(() =>
                            {
                                // Mode 2 is set again on click because it may have changed since
                                // the popup appeared; for example, the close button resets it to
                                // 0.
                                RoomManager.mode = 2;
                                this.OnJoinEventDemo();
                            });

                            this.btnJoinEvent.onClick.AddListener(() =>
                            {
                                RoomManager.mode = 2;
                                this.OnJoinEventRoom();
                            });
                            // A real join needs at least one connected BLE device. With none, or
                            // with a null list, only the demo button works.
                            this.btnJoinEvent.interactable = SingletonMonoBehaviour<BLEManager>.Instance.connectedDevices != null && SingletonMonoBehaviour<BLEManager>.Instance.connectedDevices.Count > 0;

                            this.headerText.text = "イベントが始まる通知";

                            break;
                        }
                    }
                }
                break;
            case "EVENT_START":
                // For a registered event that has begun, the join button is hidden and only the
                // demo button is left.
                var eventStart = ConvertToCourseInfo(noti.body);
                RuntimeData.curentFocusCourse = eventStart;
                if (RuntimeData.registeredEvents != null)
                {
                    foreach (var temp in RuntimeData.registeredEvents)
                    {
                        if (temp.id == eventStart.id)
                        {
                            this.btnJoinEvent.gameObject.SetActive(false);
                            break;
                        }
                    }
                }
                break;
            case "RACE_OPEN":
                // Mirrors EVENT_OPEN for races: the same popup steps, but with mode 3, the race
                // join methods and the race header.
                var noRace = ConvertToCourseInfo(noti.body);
                RuntimeData.curentFocusCourse = noRace;
                if (RuntimeData.registeredRaces != null)
                {
                    foreach (var temp in RuntimeData.registeredRaces)
                    {
                        if (temp.id == noRace.id)
                        {
                            this.overviewText.text = temp.overview ?? "";
                            GetComponent<Animator>().SetTrigger("In");
                            GetComponent<Timer>().TimerOn = true;

                            LoadCourseData(noRace).Forget();
                            BtnAddListener(noti);

                            btnDemo.gameObject.SetActive(true);

                            this.btnDemo.onClick.RemoveAllListeners();

                            this.btnDemo.onClick.AddListener(() =>
                            {
                                RoomManager.mode = 3;
                                this.OnJoinRaceDemo();
                            });
                            btnJoinEvent.gameObject.SetActive(true);


                            this.btnJoinEvent.onClick.RemoveAllListeners();

                            this.btnJoinEvent.onClick.AddListener(() =>
                            {
                                RoomManager.mode = 3;
                                this.OnJoinRaceRoom();
                            });

                            this.btnJoinEvent.interactable = SingletonMonoBehaviour<BLEManager>.Instance.connectedDevices != null && SingletonMonoBehaviour<BLEManager>.Instance.connectedDevices.Count > 0;

                            headerText.text = "レースが始まる通知";

                            break;
                        }
                    }
                }
                break;
            case "RACE_START":
                // For a registered race that has begun, the join button is hidden and only the
                // demo button is left.
                var raceStart = ConvertToCourseInfo(noti.body);
                RuntimeData.curentFocusCourse = raceStart;
                if (RuntimeData.registeredRaces != null)
                {
                    foreach (var temp in RuntimeData.registeredRaces)
                    {
                        if (temp.id == raceStart.id)
                        {
                            this.btnJoinEvent.gameObject.SetActive(false);
                            break;
                        }
                    }
                }
                break;
            // --------- on shareride update ---------
            case "SHARE_RIDE_UPDATE":
                OnSharerideUpdate?.Invoke(noti.body);
                if (RoomManager.mode == 6)
                {
                    // Check nếu như đã ở trang tạo Shareride thì bỏ qua update shareride
                    if (IsLockShareRide)
                        return;
                    // The body is a full ShareRideCourse. UpdateListSR is started without being
                    // awaited, so ShowNotification returns while it runs.
                    var notiInfo = ConvertToSRCourse(noti.body);
                    UpdateListSR(notiInfo);
                }
                break;
            // on sr is create
            case "SHARE_RIDE_CREATE":
                if (RoomManager.mode == 6)
                {
                    // Check nếu như đã ở trang tạo Shareride thì bỏ qua update shareride
                    if (IsLockShareRide)
                        return;
                    // A new ride only needs the map list reloaded; that call is not awaited here.
                    var controller = FindObjectOfType<MapFreeRideScreen>();
                    if (controller != null)
                    {
                        controller.RefreshShareRideInfos();
                    }
                }
                break;
            // ------- on sr is remove -------
            case "SHARE_RIDE_REMOVE":
                if (RoomManager.mode == 6)
                {
                    // Check nếu như đã ở trang tạo Shareride thì bỏ qua update shareride
                    if (IsLockShareRide)
                        return;
                    var notiInfo = ConvertToSRCourse(noti.body);
                    var controller = FindObjectOfType<MapFreeRideScreen>();
                    if (controller != null)
                    {
                        // Awaited so the list reflects the removal before the focused ride is
                        // compared with the removed id.
                        await controller.RefreshShareRideInfos();
                        if (RuntimeData.currentFocusShareRide == null)
                            return;
                        if (notiInfo.id == RuntimeData.currentFocusShareRide.id)
                        {
                            // Only non-host members see the disbanded message; the host who
                            // removed the ride does not.
                            if (RuntimeData.currentFocusShareRide.hostId != RuntimeData.user.info.userId)
                            {
                                ShowMessagePopup("ホストがシェアライドを解散しました。");
                            }

                            // Any open join panel is closed without sending a leave, because the
                            // ride is gone, and the detail panel is hidden as well.
                            var joinShareRideController = FindObjectOfType<JoinShareRideController>();
                            if (joinShareRideController != null)
                            {
                                joinShareRideController.DisableLoadingPanel();
                                if (joinShareRideController.CheckJoinSR())
                                {
                                    joinShareRideController.HideJoinPanelWithoutLeave();
                                }
                            }

                            var srDetail = FindObjectOfType<SRCourseDetail>();
                            if (srDetail)
                            {
                                srDetail.DisableDetailPanel();
                            }
                        }
                    }

                }
                break;
            default:
                Debug.LogError("Notification not handled\n" + "Notification_type: " + noti.type + " || " + "Notification_body: " + noti.body);
                break;
        }
    }

    /// <summary>
    /// Applies an updated share ride. When it is the ride in focus, its data is merged through
    /// ShareRideCourseExt.CopyData, then the detail panel, the join panel and the map list are
    /// refreshed in that order. When no ride is in focus, the map list is reloaded and sorted, and
    /// a host on the create screen whose ride starts within 60 seconds is told it was disbanded.
    /// </summary>
    async UniTask UpdateListSR(ShareRideCourse notiInfo)
    {
        if (RuntimeData.currentFocusShareRide != null)
        {
            if (RuntimeData.currentFocusShareRide.id == notiInfo.id)
            {
                ShareRideCourseExt.CopyData(RuntimeData.currentFocusShareRide, notiInfo);

                if (RuntimeData.user.info.userId == notiInfo.hostId)
                {
                    // The host also keeps the notification's object as hostedShareRide.
                    RuntimeData.hostedShareRide = notiInfo;
                }


                // The true argument includes inactive objects, so the panel is found even while it
                // is hidden.
                var srDetail = FindObjectOfType<SRCourseDetail>(true);
                if (srDetail)
                {
                    // startAt is a UTC string with a trailing Z and milliseconds. Subtracting the
                    // current UTC time gives the time left; a start at 10:00:30 checked at
                    // 09:59:00 leaves 90 seconds.
                    var timeStart = (DateTime.ParseExact(notiInfo.startAt, "yyyy-MM-ddTHH:mm:ss.fffZ", System.Globalization.CultureInfo.CurrentCulture, System.Globalization.DateTimeStyles.RoundtripKind) - DateTime.Now.ToUniversalTime());
                    // Status 0 with more than 60 seconds left reloads the detail panel with the
                    // new data, so 90 seconds passes. Exactly 60 seconds, or a nonzero status,
                    // goes to the else branch, which closes an open panel and shows the disbanded
                    // popup.
                    if (notiInfo.status == 0 && timeStart.TotalSeconds > 60)
                    {
                        srDetail.InitSRCourseDetail(notiInfo);
                    }
                    else
                    {
                        // A hidden panel returns here, which also skips the join-panel and map
                        // updates below.
                        if (!srDetail.gameObject.activeInHierarchy)
                        {
                            return;
                        }
                        Debug.LogWarning("SRDetail DisableDetailPanel");
                        UIPopupManager.ClearAllPopup();
                        UIPopupManager.CreatePopup<UIPopupBase>("参加人数が集まらなかったためシェアライドを解散します。").SetTitle("エラー");
                        srDetail.DisableDetailPanel();
                    }
                }

                var controllerJoin = FindObjectOfType<JoinShareRideController>(true);
                if (controllerJoin != null && controllerJoin.CheckJoinSR())
                {
                    // Only a join panel that is actually in use receives the new ride info.
                    controllerJoin.UpdateSRInfo(notiInfo);
                }

                var controller = FindObjectOfType<MapFreeRideScreen>();
                if (controller != null)
                {
                    // Cập nhật SR mới
                    await controller.RefreshShareRideInfos();

                    controller.UpdateListPlayerSR(notiInfo.id);

                    await controller.UpdateCourseWhenHostEdit();
                }

            }
        }
        else
        {
            var controller = FindObjectOfType<MapFreeRideScreen>();
            if (controller != null)
            {
                await controller.RefreshShareRideInfos();
                controller.SortStartTime(true);
            }
            // Computed the same way as in the focused branch, as seconds from now until the ride
            // starts.
            var timeStart = (DateTime.ParseExact(notiInfo.startAt, "yyyy-MM-ddTHH:mm:ss.fffZ", System.Globalization.CultureInfo.CurrentCulture, System.Globalization.DateTimeStyles.RoundtripKind) - DateTime.Now.ToUniversalTime());

            // Only the host, while on the create screen, is warned. With 60 seconds or less left,
            // the edit menu is hidden and the disbanded popup replaces any others.
            if (RuntimeData.user.info.userId == notiInfo.hostId)
            {
                CreateShareRideController createController = FindObjectOfType<CreateShareRideController>();
                if (createController != null)
                {
                    if (timeStart.TotalSeconds <= 60)
                    {
                        createController.HideMenuEditWhenTimeoutCourse();

                        UIPopupManager.ClearAllPopup();
                        UIPopupManager.CreatePopup<UIPopupBase>("参加人数が集まらなかったためシェアライドを解散します。").SetTitle("エラー");

                    }
                }

            }
        }
    }

    /// <summary>
    /// Reuses a popup already on screen by replacing its message, or otherwise creates a
    /// PopupOnlyOK popup. The error title is set in both cases.
    /// </summary>
    void ShowMessagePopup(string msg)
    {
        UIPopupBase Popup = null;
        if (UIPopupManager._isShowPopup)
        {
            // Takes the first UIPopupBase found under the popup manager.
            Popup = SingletonMonoBehaviour<UIPopupManager>.Instance.GetComponentInChildren<UIPopupBase>();
            Popup.SetMessage(msg);
        }
        else
        {
            Popup = UIPopupManager.CreatePopupByName<UIPopupBase>("PopupOnlyOK", msg);
        }
        Popup.SetTitle("エラー");
    }



    ///Load thông tin course từ noti
    protected virtual async UniTask LoadCourseData(Course noti)
    {
        Debug.Log("LoadCourseData");
        RuntimeData.curentFocusCourse = noti;
        RuntimeData.courseInfo = await DownloadCourseInfo(noti.mapUrl);
        RuntimeData.courseInfo.Overview = noti.overview;
        RuntimeData.courseInfo.ID = noti.id.ToString();
        RuntimeData.courseInfo.StreamVideo = noti.streamVideo;
        if (!File.Exists(string.Format(StringManager.VIDEO_PATH, Application.persistentDataPath, RuntimeData.courseInfo.ID)))
        {
            Debug.LogError("No video with path " + string.Format(StringManager.VIDEO_PATH, Application.persistentDataPath, RuntimeData.courseInfo.ID) + " exist");
        }

    }

    /// mapURL or map -> course Info
    async UniTask<CourseInfo> DownloadCourseInfo(string url)
    {
        Debug.Log("DownloadCourseInfo");
        // The awaited string is the response body. JsonUtility parses it as CourseData, and its
        // CourseInfo is returned, or null when parsing yields null.
        string json = await ObservableUnityWebRequest.GetAsObservable(url).GetAwaiter();
        var temp = JsonUtility.FromJson<CourseData>(json);
        if (temp != null) return temp.CourseInfo;
        return null;
    }


    /// <summary>
    /// Wires the second pair of buttons for an open notification: BtnStartRace joins as a demo and
    /// BtnStartDevice joins with devices, for events with mode 2 or races with mode 3. Any other
    /// type leaves both buttons with no listeners.
    /// </summary>
    private void BtnAddListener(Notification noti)
    {
        this.BtnStartRace.onClick.RemoveAllListeners();
        this.BtnStartDevice.onClick.RemoveAllListeners();
        if (string.Equals(noti.type, "EVENT_OPEN"))
        {
            RoomManager.mode = 2;
            this.BtnStartRace.onClick.AddListener(OnJoinEventDemo);
            this.BtnStartDevice.onClick.AddListener(OnJoinEventRoom);
        }
        else if (string.Equals(noti.type, "RACE_OPEN"))
        {
            RoomManager.mode = 3;
            this.BtnStartRace.onClick.AddListener(OnJoinRaceDemo);
            this.BtnStartDevice.onClick.AddListener(OnJoinRaceRoom);
        }
        // Joining with devices needs at least one connected BLE device.
        this.BtnStartDevice.interactable = SingletonMonoBehaviour<BLEManager>.Instance.connectedDevices.Count > 0;
    }

    /// <summary>
    /// JsonUtility maps JSON fields to the class by name; fields missing from the body keep their
    /// defaults.
    /// </summary>
    private Course ConvertToCourseInfo(string noti)
    {
        return JsonUtility.FromJson<Course>(noti);
    }

    private PlayerListSR ConvertToSRPlayerInfo(string noti)
    {
        return JsonUtility.FromJson<PlayerListSR>(noti);
    }

    private ShareRideCourse ConvertToSRCourse(string noti)
    {
        return JsonUtility.FromJson<ShareRideCourse>(noti);
    }

    /// <summary>
    /// The demo and device variants differ only in the IsDemo flag on BLEManager, which is set
    /// before the shared join routine runs.
    /// </summary>
    public void OnJoinEventDemo()
    {
        SingletonMonoBehaviour<BLEManager>.Instance.IsDemo = true;
        eventRoomJoin();
    }

    public void OnJoinEventRoom()
    {
        SingletonMonoBehaviour<BLEManager>.Instance.IsDemo = false;
        eventRoomJoin();
    }

    /// <summary>
    /// Cancels any running download, shows the event screen, saves the focused course as JSON to
    /// its video-data path, then quick-connects to a game room as a PLAYER and shows the loading
    /// indicator.
    /// </summary>
    void eventRoomJoin()
    {
        if (downloadScreen != null && downloadScreen.isDownloading)
        {
            downloadScreen.CancelDownloadFile();
        }
        eventScreen.SetActive(true);
        // Relies on curentFocusCourse, which the last course notification set.
        FileUtils.WriteFileByPath(string.Format(StringManager.VIDEO_DATA_PATH, Application.persistentDataPath, RuntimeData.curentFocusCourse.id), JsonUtility.ToJson(RuntimeData.curentFocusCourse));

        // The channel is the prefix plus the course id; course id 42 gives EVENT_42.
        var channel = "EVENT_" + RuntimeData.curentFocusCourse.id;
        Debug.Log(RuntimeData.user.info.nickname);
        Debug.Log(RuntimeData.user.info.userId);
        Debug.LogError("WARNING PLAY JOIN THE GAME!");


        // The user type is set to PLAYER before connecting, which matches the clientType sent in
        // args.
        RuntimeData.user.type = ClientType.PLAYER;
        var args = new Dictionary<string, object>{
            { "name", RuntimeData.user.info.nickname },
            {"userId", RuntimeData.user.info.userId},
            { "clientType", "PLAYER" },
        };
        jp.co.galvivio.Application.RoomManagement.RoomManager.QuickConnect(channel, args, jp.co.galvivio.Application.RoomManagement.Room.GAME_ROOM);
        loading.SetActive(true);
    }

    public void OnJoinRaceDemo()
    {
        SingletonMonoBehaviour<BLEManager>.Instance.IsDemo = true;
        raceRoomJoin();
    }

    public void OnJoinRaceRoom()
    {
        SingletonMonoBehaviour<BLEManager>.Instance.IsDemo = false;
        raceRoomJoin();
    }


    /// <summary>
    /// Same steps as eventRoomJoin, but with the race screen and a RACE_ channel prefix; course id
    /// 42 gives RACE_42.
    /// </summary>
    void raceRoomJoin()
    {
        if (downloadScreen != null && downloadScreen.isDownloading)
        {
            downloadScreen.CancelDownloadFile();
        }
        raceScreen.SetActive(true);
        FileUtils.WriteFileByPath(string.Format(StringManager.VIDEO_DATA_PATH, Application.persistentDataPath, RuntimeData.curentFocusCourse.id), JsonUtility.ToJson(RuntimeData.curentFocusCourse));

        var channel = "RACE_" + RuntimeData.curentFocusCourse.id;
        Debug.Log(RuntimeData.user.info.nickname);
        Debug.Log(RuntimeData.user.info.userId);

        RuntimeData.user.type = ClientType.PLAYER;
        var args = new Dictionary<string, object>{
            { "name", RuntimeData.user.info.nickname },
            {"userId", RuntimeData.user.info.userId},
            { "clientType", "PLAYER" },
        };
        jp.co.galvivio.Application.RoomManagement.RoomManager.QuickConnect(channel, args, jp.co.galvivio.Application.RoomManagement.Room.GAME_ROOM);
        loading.SetActive(true);
    }

    private void OnDestroy()
    {
        // Sets the static lock, which stays true until another instance's Start clears it.
        IsLockShareRide = true;
    }
}
