/*
 * Runs the join screen for one scheduled share ride, from showing its course and participants
 * until the player is moved into the game room. ShowPanelJoinSR fills the UI from
 * RuntimeData.currentFocusShareRide and calls RegisterHandler, which hooks the lobby room's
 * events. The hide methods and OnDisable unhook them again, directly or through LeaveLobby. Two
 * player lists are kept side by side and matched by userId: m_sharePlayerList comes from the
 * server with the host first, and joinedPlayers holds each player's ready state from the lobby.
 * Lobby countdown ticks drive ShowCountDown, where one-shot flags make each deadline action fire
 * once per showing of the panel; the host connects to the game room by name and the other players
 * connect by room id when the lobby reports it.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.IO;
using System;
using Mapbox.Json;
using static Networking.Api;
using RBLib;
using UnityEngine.UI;
using ModestTree;
using jp.co.galvivio.Application.RoomManagement;
using jp.co.galvivio.Application.RoomManagement.Lobby;
using Zenject;
using UniRx.Async;
using UnityEngine.Events;
using RoomManagerSingleton = jp.co.galvivio.Application.RoomManagement.SingletonMonoBehaviour<jp.co.galvivio.Application.RoomManagement.RoomManager>;

/// <summary>
/// The panel's own buttons are wired once in Start, while lobby event handlers are attached per
/// showing and removed when the panel is hidden or the component is disabled.
/// </summary>
public class JoinShareRideController : MonoBehaviour
{
    [SerializeField] private GameObject mainPanel;
    /// <summary>
    /// Rebuilt by GetPlayers with the host at index 0 and the remaining players in server order.
    /// OnCreateItem, OnClickItem and UpdateListPlayer index it with scroll item positions, so its
    /// order must match the order in which scroll items were created.
    /// </summary>
    protected List<RecordPlayerInfo> m_sharePlayerList = new List<RecordPlayerInfo>();

    [Header("Course Info")]
    [SerializeField] private Text txtCourseTitle;
    [SerializeField] private Text txtCourseDescription;
    [SerializeField] private Text txtCourseName;
    [SerializeField] private Text txtHostName;
    [SerializeField] private Text txtStartTime;
    [SerializeField] private Image courseImage;
    [SerializeField] private Text txtVideoTime;
    [SerializeField] private Text txtDistance;
    [SerializeField] private Text txtSlope;
    [SerializeField] private Button btnReturn;
    [SerializeField] private Button btnCancel;
    [SerializeField] private Button btnReady;
    [SerializeField] private Button btnEdit;
    [SerializeField] private Button btnPlayer;
    [SerializeField] private Button btnGarage;
    [SerializeField] private Button btnDevice;
    [SerializeField] private List<Button> btnsDisabled;
    [SerializeField] public GameObject loading;
    [SerializeField] private UIScrollBase scroll;
    [SerializeField] private Text txtListPlayer;
    [SerializeField] private Text txtCounter;
    [SerializeField] private Text txtStatus;
    [SerializeField] private Button btnShowCourseDes;
    [SerializeField] public Text titlePopup;
    [SerializeField] public Text msgPopup;
    [SerializeField] public GameObject objPopup;
    [SerializeField] private PlayerInforSR _playerInforSr;
    [SerializeField] private MapFreeRideScreen listSRController;
    [SerializeField] private Image bottomBtnImg1;
    [SerializeField] private Image bottomBtnImg2;
    [SerializeField] private Image bottomBtnImg3;
    [SerializeField] private Button bottomBtn1;
    [SerializeField] private Button bottomBtn2;
    [SerializeField] private Button bottomBtn3;
    [SerializeField] private Color enableColor;
    [SerializeField] protected Color popupBtnNoColor;

    public bool hasDownloadCourse = false;
    /// <summary>
    /// Replaced as a whole by UpdatePlayerReady each time the lobby reports player state; it is
    /// never merged with the previous dictionary. Its ready flags decide the minimum-player checks
    /// and which players are put in playerJoinRaceShareRide.
    /// </summary>
    private Dictionary<string, LobbyPlayer> joinedPlayers = new Dictionary<string, LobbyPlayer>();

    [Header("Config")]
    public int showNotiAt = 120;
    public int joinGameAt = 30;
    public int changeRoomStatusAt = 60;

    public UnityAction OnShowDownload;

    /// <summary>
    /// Local ready flag. OnReadyBtnClick flips it, SetStatus overwrites it with the server's value,
    /// and ShowPanelJoinSR and LeaveLobby clear it; while it is set, profile viewing is blocked.
    /// </summary>
    private bool isReady = false;

    /// <summary>
    /// Moved down 50 units the first time the garage button is pressed; bottomHomeManager.isChange
    /// keeps the shift from being applied more than once.
    /// </summary>
    [SerializeField] private RectTransform[] listImages;

    [SerializeField] private BottomHomeManager bottomHomeManager;

    private LeftBottomJoinSR leftBottomJoinSR;

    private void Awake()
    {
        // Passing true includes inactive children, so the side menu is found even when it starts
        // hidden.
        leftBottomJoinSR = GetComponentInChildren<LeftBottomJoinSR>(true);
    }

    private void Start()
    {
        btnCancel.onClick.AddListener(OnCancelBtnClick);
        btnReturn.onClick.AddListener(OnReturnBtnClick);
        btnReady.onClick.AddListener(OnReadyBtnClick);
        btnEdit.onClick.AddListener(OnEditShareRide);

        scroll.HideAll();

        // The scroll view calls OnCreateItem for each item it builds and OnClickItem with the
        // clicked item's index.
        scroll.OnCreateOneItem += OnCreateItem;
        scroll.OnClickOneItem += OnClickItem;
        
        btnGarage.onClick.AddListener(() =>
        {
            // isChange is shared with bottomHomeManager, so the offset is applied once overall,
            // not once per click.
            if (!bottomHomeManager.isChange)
            {
                bottomHomeManager.isChange = true;
                foreach (var img in listImages)
                {
                    img.anchoredPosition -= new Vector2(0, 50f);
                }
            }
        });
        
        btnsDisabled.ForEach(x =>
        {
            x.onClick.AddListener(() =>
            {
                UIPopupManager.CreatePopup<UIPopupBase>("準備完了を解除してください").SetTitle("シェアライド");
            });
        });
    }

    private void OnEnable()
    {
        // Subscriptions made here are undone in OnDisable, so enabling and disabling the component
        // repeatedly does not stack handlers.
        if (leftBottomJoinSR)
        {
            leftBottomJoinSR.OnClickBtnPlayers += OnClickBtnPlayers;
            leftBottomJoinSR.OnClickBtnGarage += OnClickBtnGarage;
            leftBottomJoinSR.OnClickBtnDevices += OnClickBtnDevices;
        }
    }

    /// <summary>
    /// Ready and cancel are only reachable from the players tab; the garage and devices tabs hide
    /// both.
    /// </summary>
    private void OnClickBtnPlayers()
    {
        btnCancel.gameObject.SetActive(true);
        btnReady.gameObject.SetActive(true);
    }

    private void OnClickBtnGarage()
    {
        btnCancel.gameObject.SetActive(false);
        btnReady.gameObject.SetActive(false);
    }

    private void OnClickBtnDevices()
    {
        btnCancel.gameObject.SetActive(false);
        btnReady.gameObject.SetActive(false);
    }

    public bool GetPlayerStt()
    {
        return isReady;
    }
    /// <summary>
    /// Used by OnPlayerJoin so the local flag and the button label follow the server's ready state
    /// for this user after a rejoin.
    /// </summary>
    public void SetStatus(bool isReady)
    {
        this.isReady = isReady;
        btnReady.GetComponentInChildren<Text>().text = isReady ? "解除" : "準備完了";
        btnReady.GetComponentInChildren<Text>().text = isReady ? "解除" : "準備完了";
    }


    private void OnClickItem(int index)
    {
        // A ready player cannot open profiles; they must undo ready first.
        if (isReady)
        {
            UIPopupManager.CreatePopup<UIPopupBase>("準備完了を解除してください").SetTitle("シェアライド");
            return;
        }

        // If the item is not a UIItemListPlayer the cast gives null and the avatar is left
        // unchanged, but the profile is still fetched using the same index into m_sharePlayerList.
        var item = scroll.ListItems[index] as UIItemListPlayer;

        if (item != null)
            _playerInforSr.SetImageAvatar(item.AvatarSprite);
        // Removing before adding keeps exactly one registration of the back handler, however many
        // profiles are opened.
        _playerInforSr.btnBack.onClick.RemoveListener(OnPlayerInforBack);
        _playerInforSr.btnBack.onClick.AddListener(OnPlayerInforBack);
        GetPlayerInfor(m_sharePlayerList[index].userId).Forget();
    }

    private void OnPlayerInforBack()
    {
        StartCoroutine(FadeController.Instance.ScreenTransit(_playerInforSr.gameObject, mainPanel, true, 0));
    }

    void OnCreateItem(UIScrollItemBase item)
    {
        // MyIndex is the item's position in the scroll data, and it is used directly as an index
        // into m_sharePlayerList.
        var temp1 = (UIItemListPlayer) item;
        var myIndex = temp1.MyIndex;
        
        // The host suffix is added only when the host is someone else, so the host never sees it
        // on their own entry. The suffixed name is written back into the list entry as well.
        var nickName = m_sharePlayerList[myIndex].userId == RuntimeData.currentFocusShareRide.hostId && m_sharePlayerList[myIndex].userId != RuntimeData.user.info.userId ? m_sharePlayerList[myIndex].nickname + " (ホスト)" : m_sharePlayerList[myIndex].nickname;
        
        m_sharePlayerList[myIndex].nickname = nickName;
        
        temp1.SetupPlayer(m_sharePlayerList[myIndex].userId, nickName, m_sharePlayerList[myIndex].iconId, m_sharePlayerList[myIndex].iconUrl, m_sharePlayerList[myIndex].introduction,m_sharePlayerList[myIndex].userId == RuntimeData.currentFocusShareRide.hostId, m_sharePlayerList[myIndex].userId == RuntimeData.user.info.userId);
        Debug.Log("icon url is: "+ m_sharePlayerList[myIndex].iconUrl +"name " + m_sharePlayerList[myIndex].nickname);
        // The host's item is moved to the top of the layout whatever order the items were created
        // in.
        if (m_sharePlayerList[myIndex].userId == RuntimeData.currentFocusShareRide.hostId)
        {
            temp1.transform.SetAsFirstSibling();
        }

        if (m_sharePlayerList[myIndex].userId == RuntimeData.user.info.userId)
        {
            temp1.ShowHighLight();
        }
        
        // A missing rank or a RankId of 0 passes null, so no rank icon is shown.
        temp1.ShowPlayerRank(m_sharePlayerList[myIndex].rankPlayer == null || m_sharePlayerList[myIndex].rankPlayer.RankId == 0 ? null : userRankLevelResolver.GetRankSprite(m_sharePlayerList[myIndex].rankPlayer.RankId));
    }


    /// <summary>
    /// The host is offered deletion of the whole ride, and any other user is offered withdrawal.
    /// Either confirmation ends in HideJoinPanelToListShareRide after the server call.
    /// </summary>
    private void OnCancelBtnClick()
    {
        if (RuntimeData.user.info.userId == RuntimeData.currentFocusShareRide.hostId)
        {
            Debug.Log("----------x-x-x-x-x-x-x");
            var confirmPopup = UIPopupManager.CreatePopupByName<UIPopupDeleteSR>("PopupDelete", "作成済みのシェアライドを削除します", () =>
            {
                DeleteSR().Forget();
            });
            confirmPopup.SetTitle("確認");
            confirmPopup.SetNameCourse(RuntimeData.currentFocusShareRide.title);
        }
        else
        {
            Debug.Log("----------x-x-x-x-x-x-x");
            var confirmPopup= UIPopupManager.CreatePopupByName<UIPopupYesNo>("PopupYesNo", "予約を取り消しますか？",
                () => { CancelRegisterSR().Forget(); });
            confirmPopup.SetTitle("シェアライド予約");
        }
    }

    public void showLobbyRoom()
    {
        SingletonMonoBehaviour<ScreenManager>.Instance.garageScreen.SetActive(false);
        SingletonMonoBehaviour<ScreenManager>.Instance.connectDevicePopup.SetActive(false);
    }

    /// <summary>
    /// HideJoinPanelToListShareRide runs only after the await completes; if the server call throws,
    /// the panel stays open.
    /// </summary>
    private async UniTask CancelRegisterSR()
    {
        await ShareRide.LeaveShareRide(RuntimeData.currentFocusShareRide.id);
        HideJoinPanelToListShareRide();
    }

    private async UniTask DeleteSR()
    {
     await   ShareRide.DeleteShareRide(RuntimeData.currentFocusShareRide.id);
     HideJoinPanelToListShareRide();
    }

    /// <summary>
    /// Hands the ride to the create controller in edit mode, with beforeScene set so it can return
    /// to this panel. The callback clears the 15-minute flag so that the wait popup may show again
    /// after an edit.
    /// </summary>
    private void OnEditShareRide()
    {
        Debug.LogError("OnEditShareRide");
        mainPanel.SetActive(false);
        var createJoinPanel = FindObjectOfType<CreateShareRideController>();
        createJoinPanel.ShowPanelEditSR(() =>
        {
            _isNotifyNeedWait15Minutes = false;
        });
        createJoinPanel.beforeScene = mainPanel;
        SingletonMonoBehaviour<ScreenManager>.Instance.OpenGarageScreen(false);
        SingletonMonoBehaviour<ScreenManager>.Instance.OpenConnectDevicePopup(false);
    }

    /// <summary>
    /// Runs the download and mode check again when the host changes the course while this player is
    /// already ready.
    /// </summary>
    public void LogicWhenPlayerReadyButHostEditChangeCourse()
    {
        if (isReady)
        {
            CheckDownLoad();
        }
    }

    private void ActiveOrDeactiveButton(bool isActive)
    {
        btnCancel.interactable = isActive;
        btnEdit.interactable = isActive;
        btnReturn.interactable = isActive;
        btnPlayer.interactable = isActive;
        btnGarage.interactable = isActive;
        btnDevice.interactable = isActive;
        FindObjectOfType<TemplateScreen>().ShowBtnBack(isActive);
        btnsDisabled.ForEach(x => { x.SetActive(!isActive); });
    }

    /// <summary>
    /// ActiveOrDeactiveButton is called with the value from before the toggle. Becoming ready (old
    /// false) disables navigation, and undoing ready (old true) enables it again. isReady is
    /// flipped only after that, so the garage and device screens receive the new state.
    /// </summary>
    private void OnReadyBtnClick()
    {
        if (isReady)
        {
            RoomManagerSingleton.Instance.LobbyRoom.Send("UNDO_READY", new EmptyMsg());

            btnReady.GetComponentInChildren<Text>().text = "準備完了";
        }
        else
        {
            RoomManagerSingleton.Instance.LobbyRoom.Send("READY", new EmptyMsg());

            btnReady.GetComponentInChildren<Text>().text = "解除";

            CheckDownLoad();
        }
        ActiveOrDeactiveButton(isReady);
        
        // A bottom button whose image already has enableColor is made non-interactable; the others
        // stay clickable.
        bottomBtn1.interactable = bottomBtnImg1.color != enableColor;
        bottomBtn2.interactable = bottomBtnImg2.color != enableColor;
        bottomBtn3.interactable = bottomBtnImg3.color != enableColor;

        isReady = !isReady;
        
        var garageScreen = FindObjectOfType<GarageScreen>();
        
        if (garageScreen)
        {
            garageScreen.JoinSRUpdateBtnState(isReady);
        }
        
        var connectDeviceScreen = FindObjectOfType<ConnectDeviceScreen>();
        
        if (connectDeviceScreen)
        {
            connectDeviceScreen.JoinSRUpdateBtnState(isReady);
        }
    }
    /// <summary>
    /// A course counts as downloaded when any file in persistentDataPath/Courses/Videos has a name
    /// without extension that starts with the course ID and an underscore. For ID 12, a file named
    /// 12_360_a.mp4 matches, while 123_x.mp4 does not because of the underscore. The folder is
    /// created first so that GetFiles cannot fail on a missing path.
    /// </summary>
    private void CheckDownLoad()
    {
        string folderPath = Application.persistentDataPath + "/Courses/Videos/";
        
        if (!Directory.Exists(folderPath))
        {
            Directory.CreateDirectory(folderPath);
        }

        var listFiles = Directory.GetFiles(folderPath).ToList();

        var videoFiles = new List<string>();
        listFiles.ForEach(file =>
        {
            videoFiles.Add(Path.GetFileNameWithoutExtension(file));
        });
        videoFiles.ForEach(item =>
        {
            Debug.Log("Get video file: " + item);
        });
        
        Debug.Log(String.Format("Find file with name start with {0}_: {1}", RuntimeData.courseInfo.ID, videoFiles.Any(x => x.StartsWith(RuntimeData.courseInfo.ID + "_"))));

        bool isDownloaded = videoFiles.Any(x => x.StartsWith(RuntimeData.courseInfo.ID + "_"));
        
        // Existing popups are cleared so the mode choice or the wait popup appears on its own.
        UIPopupManager.ClearAllPopup();
        
        //Not downloaded yet
        if (!isDownloaded)
        {

            // When the course is not on disk, the mode comes from the stream URLs: with both URLs
            // the player chooses, otherwise 360 is used if its URL exists. If neither URL exists,
            // StreamVideo gets the empty 180 value and isRace360 becomes false.
            bool has180Mode = !string.IsNullOrWhiteSpace(RuntimeData.currentFocusShareRide.course.streamVideo180);
            bool has360Mode = !string.IsNullOrWhiteSpace(RuntimeData.currentFocusShareRide.course.streamVideo);
            if (has180Mode && has360Mode)
            {
                VideoModeSelect();
            }
            else
            {
                RuntimeData.courseInfo.isRace360 = has360Mode;
                RuntimeData.courseInfo.StreamVideo = has360Mode ? RuntimeData.currentFocusShareRide.course.streamVideo : RuntimeData.currentFocusShareRide.course.streamVideo180;
                
                Debug.Log("----- CheckDownLoad StreamVideo = " + RuntimeData.courseInfo.StreamVideo);
                
                UIPopupManager.CreatePopupByName<UIPopupBase>("PopupOnlyOK", "このまましばらくお待ちください").SetTitle("準備完了");
            }
        }
        //Downloaded 
        else
        {
            // When the course is on disk, the mode comes from which variants are stored.
            // StreamVideo is not changed in this branch, so only isRace360 is decided here.
            bool hasNormalVideo = videoFiles.Any(x => x.StartsWith(RuntimeData.courseInfo.ID + "_通常_"));
            
            bool has360Video = videoFiles.Any(x => x.StartsWith(RuntimeData.courseInfo.ID + "_360_"));

            if (hasNormalVideo && has360Video)
            {
                VideoModeSelect();
            }
            else
            {
                RuntimeData.courseInfo.isRace360 = has360Video;
                UIPopupManager.CreatePopupByName<UIPopupBase>("PopupOnlyOK", "このまましばらくお待ちください").SetTitle("準備完了");
            }
        }
    }

    /// <summary>
    /// Yes selects the 360 stream and sets isRace360, and No selects the 180 stream and clears it.
    /// Each choice then shows the same wait popup.
    /// </summary>
    private void VideoModeSelect()
    {
        var popYesNo = UIPopupManager.CreatePopupByName<UIPopupBase>("PopupYesNo", 
            "<size=24>このコースは2種類のライドモード選択することができます。\nどちらにしますか？\n\n<size=16>※通常モードではカメラが前方のみになりますが、よりきれいな映像で楽しむことができます</size></size>"
            ) as UIPopupYesNo;
        popYesNo.SetTitle("ライドモード選択");
        popYesNo.SetTitleColor(Color.HSVToRGB(0.9444444f, 0.32f, 1f));
        popYesNo.SetTextBoxWidth(874);
        popYesNo.SetTextButtonYes("360度動画");
        popYesNo.SetTextButtonNo("通常動画");
        popYesNo.SetColorButtonNo(popupBtnNoColor);
        popYesNo.OnClickYesCB = () =>
        {
            RuntimeData.courseInfo.StreamVideo = RuntimeData.currentFocusShareRide.course.streamVideo;
            RuntimeData.courseInfo.isRace360 = true;
            UIPopupManager.CreatePopupByName<UIPopupBase>("PopupOnlyOK", "このまましばらくお待ちください").SetTitle("準備完了");
        };
        popYesNo.OnClickNoCB = () =>
        {
            RuntimeData.courseInfo.StreamVideo = RuntimeData.currentFocusShareRide.course.streamVideo180;
            RuntimeData.courseInfo.isRace360 = false;
            UIPopupManager.CreatePopupByName<UIPopupBase>("PopupOnlyOK", "このまましばらくお待ちください").SetTitle("準備完了");
        };
    }
    /// <summary>
    /// Reached only from ShowCountDown on the host's device; other players join through
    /// OnGameRoomCreated.
    /// </summary>
    private void ShareRideStart()
    {
        SingletonMonoBehaviour<BLEManager>.Instance.IsDemo = false;
        joinRoom();
    }

    /// <summary>
    /// Course info is saved as JSON at VIDEO_DATA_PATH, formatted with persistentDataPath and the
    /// course ID. A write failure is only logged, so joining the room goes ahead. For ride id 42
    /// the room name is SHARE_RIDE_42.
    /// </summary>
    private void joinRoom()
    {
        try
        {
            FileUtils.WriteFileByPath(string.Format(StringManager.VIDEO_DATA_PATH,
                    Application.persistentDataPath, RuntimeData.courseInfo.ID),
                JsonConvert.SerializeObject(RuntimeData.courseInfo));
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }

        var roomName = "SHARE_RIDE_" + RuntimeData.currentFocusShareRide.id.ToString();

        Debug.Log(RuntimeData.user.info.nickname);
        Debug.Log(RuntimeData.user.info.userId);

        RuntimeData.user.type = ClientType.PLAYER;
        var options = new Dictionary<string, object>
        {
            { "name", RuntimeData.user.info.nickname },
            { "userId", RuntimeData.user.info.userId },
            { "clientType", "PLAYER" }
        };
        RoomManager.QuickConnect(roomName, options, Room.GAME_ROOM);

        StartCoroutine(FadeController.Instance.ScreenFadeIn(loading));
        RoomManager.mode = 6;

        // Keeps the m_sharePlayerList order (host first) but only players whose lobby entry is
        // ready; players missing from joinedPlayers are left out.
        RuntimeData.playerJoinRaceShareRide = m_sharePlayerList
            .Where(x => joinedPlayers.Values.Any(p => p.userId == x.userId && p.isReady)).Select(x => x.userId)
            .ToList();
    }
    /// <summary>
    /// Does the same as joinRoom but connects by the room id the lobby announced, and does not fade
    /// in the loading panel, which ShowCountDown has already shown for non-hosts.
    /// </summary>
    private void joinRoomById(string roomId)
    {
        try
        {
            FileUtils.WriteFileByPath(string.Format(StringManager.VIDEO_DATA_PATH,
                    Application.persistentDataPath, RuntimeData.courseInfo.ID),
                JsonConvert.SerializeObject(RuntimeData.courseInfo));
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
        Debug.Log(RuntimeData.user.info.nickname);
        Debug.Log(RuntimeData.user.info.userId);

        RuntimeData.user.type = ClientType.PLAYER;
        var options = new Dictionary<string, object>
        {
            { "name", RuntimeData.user.info.nickname },
            { "userId", RuntimeData.user.info.userId },
            { "clientType", "PLAYER" }
        };

        RoomManager.QuickConnectId(roomId, options, Room.GAME_ROOM);
        RoomManager.mode = 6;

        RuntimeData.playerJoinRaceShareRide = m_sharePlayerList
            .Where(x => joinedPlayers.Values.Any(p => p.userId == x.userId && p.isReady)).Select(x => x.userId)
            .ToList();
    }
    /// <summary>
    /// Awaits the server's player list and rebuilds m_sharePlayerList with the host first. For a
    /// response [B, H, C] where H is the host, the result is [H, B, C]. If the host is not in the
    /// response, index 0 holds the fields of a default PlayerInfo.
    /// </summary>
    private async UniTask GetPlayers(int courseId)
    {
        PlayerInfo[] share_player = null;
        await UniTask.WhenAll(Courses.GetShareRidePlayer(courseId).ContinueWith(x => share_player = x));
        m_sharePlayerList.Clear();

        var hostInfo = new PlayerInfo();
        foreach (var one in share_player)
        {
            if (one.playerId == RuntimeData.currentFocusShareRide.hostId)
            {
                hostInfo = one;
            }
        }

        m_sharePlayerList.Add(new RecordPlayerInfo() { nickname = hostInfo.nickname, iconId = hostInfo.iconId, userId = hostInfo.playerId, iconUrl = hostInfo.iconUrl, rankPlayer = hostInfo.rankPlayer});
        for (int i = 0; i < share_player.Length; i++)
        {
            if (share_player[i].playerId != RuntimeData.currentFocusShareRide.hostId)
            {
                m_sharePlayerList.Add(new RecordPlayerInfo()
                {
                    nickname = share_player[i].nickname,
                    iconId = share_player[i].iconId,
                    userId = share_player[i].playerId,
                    iconUrl = share_player[i].iconUrl,
                    rankPlayer = share_player[i].rankPlayer
                });
            }
        }

        // One empty data entry is made per player returned by the server; the scroll view needs
        // only the count, because OnCreateItem reads everything else from m_sharePlayerList.
        var listItemData = new List<ItemDataBase>();

        foreach (var item in share_player)
        {
            listItemData.Add(new ItemDataBase());
        }
        currentSRPlayerNumber = listItemData.Count;
        // Old item objects are destroyed and the list is cleared before Initialize, so a refresh
        // does not leave duplicate rows.
        scroll.ListItems.ForEach(item => Destroy(item.gameObject));
        scroll.ListItems.Clear();
        scroll.Initialize(listItemData);

        txtListPlayer.text = $"参加者 {listItemData.Count}/{RuntimeData.currentFocusShareRide.maxPlayer}";
    }

    /// <summary>
    /// Threshold for txtStatus only, kept separate from changeRoomStatusAt even though both are 60.
    /// </summary>
    private int changeStatusText = 60;

    private int maxlengthCourseName = 60;

    /// <summary>
    /// Set by GetPlayers and reused by UpdateSRInfo, so the count shown after an edit is the one
    /// from the last fetch.
    /// </summary>
    private int currentSRPlayerNumber;

    private void OnReturnBtnClick()
    {
        HideJoinPanel();
    }

    [Inject] readonly UserRankLevelResolver userRankLevelResolver;
    
    /// <summary>
    /// These four flags make their ShowCountDown actions one-shot, and ShowPanelJoinSR resets all
    /// of them each time the panel opens.
    /// </summary>
    bool _iStarted = false;

    bool _isNotify = false;

    bool _isCheckReady = false;
    
    bool _isNotifyNeedWait15Minutes = false;

    /// <summary>
    /// Entry point for the panel. It enables the controls, clears ready, fills course info and
    /// starts the player fetch, sets host-only controls, resets the one-shot flags, and finally
    /// hooks the lobby events.
    /// </summary>
    public void ShowPanelJoinSR()
    {
        ActiveOrDeactiveButton(true);
        isReady = false;

        mainPanel.SetActive(true);
        InitCoursesInfo();
        if (RuntimeData.user.info.userId == RuntimeData.currentFocusShareRide.hostId)
        {
            btnEdit.gameObject.SetActive(true);
            btnCancel.GetComponentInChildren<Text>().text = "中止";
        }
        else
        {
            btnEdit.gameObject.SetActive(false);
            btnCancel.GetComponentInChildren<Text>().text = "参加取消";
        }

        _iStarted = false;
        _isNotify = false;
        _isCheckReady = false;
        _isNotifyNeedWait15Minutes = false;
        RegisterHandler();
    }

    /// <summary>
    /// Handles the lobby's cancel signal. A non-host whose host is absent or not ready gets the
    /// host-no-show message, written into the current popup if one is shown. Otherwise, if fewer
    /// than minPlayer players are ready, or the user is the host, popups are cleared, the
    /// not-enough-players message is shown and the create controller is hidden. For example, with
    /// minPlayer 3, a ready host and one other ready player, the second message appears. Every case
    /// then returns to the ride list.
    /// </summary>
    void OnCancelCourse()
    {
        var host = joinedPlayers.Values.FirstOrDefault(x => x.userId == RuntimeData.currentFocusShareRide.hostId);

        if ((host != null && !host.isReady || host == null)
            && RuntimeData.currentFocusShareRide.hostId != RuntimeData.user.info.userId)
        {
            UIPopupBase popToFinish = null;
            if (UIPopupManager._isShowPopup)
            {
                popToFinish = SingletonMonoBehaviour<UIPopupManager>.Instance.GetComponentInChildren<UIPopupBase>();
                popToFinish.SetMessage("ホストが参加しなかったため、シェアライドを解散します。");
            }
            else
            {
                popToFinish = UIPopupManager.CreatePopup<UIPopupBase>("ホストが参加しなかったため、シェアライドを解散します。");
            }
            
            popToFinish.SetTitle("エラー");
        }
        else if (!joinedPlayers.Where(x => x.Value.isReady)
                     .HasAtLeast(RuntimeData.currentFocusShareRide.minPlayer) ||
                 RuntimeData.currentFocusShareRide.hostId == RuntimeData.user.info.userId)
        {
            UIPopupManager.ClearAllPopup();
            UIPopupManager.CreatePopup<UIPopupBase>("参加人数が集まらなかったためシェアライドを解散します。").SetTitle("エラー");
            FindObjectOfType<CreateShareRideController>().HidePanelWhenGameCancel();
        }

        HideJoinPanelToListShareRide();
    }

    /// <summary>
    /// The host already joined the game room through ShareRideStart, so the host ignores this
    /// event.
    /// </summary>
    void OnGameRoomCreated(string roomId)
    {
        if (RuntimeData.user.info.userId == RuntimeData.currentFocusShareRide.hostId) return;
        SingletonMonoBehaviour<BLEManager>.Instance.IsDemo = false;
        joinRoomById(roomId);
    }

    /// <summary>
    /// Refreshes the list using the last lobby state without waiting for a new lobby update.
    /// </summary>
    public void UpdatePlayerRegister()
    {
        UpdateListPlayer(joinedPlayers).Forget();
    }

    /// <summary>
    /// Also available from the component's context menu in the Unity editor.
    /// </summary>
    [ContextMenu("UpdatePlayerList")]
    private void UpdatePlayerList()
    {
        RoomManagerSingleton.Instance.LobbyRoom.SendGetPlayers();
    }

    /// <summary>
    /// A join event ends the loading overlay. When the event concerns this user, the local ready
    /// state is synced to the server's.
    /// </summary>
    void OnPlayerJoin(LobbyPlayer player)
    {
        StartCoroutine(FadeController.Instance.ScreenFadeOut(loading));

        if (player.userId == RuntimeData.user.info.userId)
        {
            SetStatus(player.isReady);
        }

        UpdatePlayerList();
    }


    void OnPlayerLeave(LobbyPlayer player)
    {
        UpdatePlayerList();
    }

    void UpdatePlayerReady(Dictionary<string, LobbyPlayer> listPlayer)
    {
        joinedPlayers = listPlayer;
        UpdateListPlayer(joinedPlayers).Forget();
    }

    /// <summary>
    /// Fetches the server list again before applying states, so m_sharePlayerList and the scroll
    /// items match. Each item gets Ready only if a lobby entry with the same userId is ready; a
    /// player with no lobby entry shows Wait.
    /// </summary>
    private async UniTask UpdateListPlayer(Dictionary<string, LobbyPlayer> listPlayer)
    {
        var getPlayerTask = GetPlayers(RuntimeData.currentFocusShareRide.id);
        await getPlayerTask;

        Debug.Log("<color=green>UPDATE PLAYER STATE</color>");

        foreach (KeyValuePair<string,LobbyPlayer> pair in joinedPlayers)
        {
            Debug.Log(pair.Value.userId);
        }
        m_sharePlayerList.ForEach(data => { Debug.Log(data.userId); });

        foreach (var item in listPlayer)
        {
            Debug.Log($"VALUE IN LIST: {item.Value.userId}");
        }

        // Item i is paired with m_sharePlayerList[i], which relies on GetPlayers having created
        // the items in list order.
        for (var i = 0; i < scroll.ListItems.Count; i++)
        {
            var item = scroll.ListItems[i] as UIItemListPlayer;
            var playerState = listPlayer.Values.FirstOrDefault(x => x.userId == m_sharePlayerList[i].userId);

            if (playerState == null)
            {
                item.SetStatus(StatusSRPlayer.Wait);
            }
            else
            {
                item.SetStatus(playerState.isReady ? StatusSRPlayer.Ready : StatusSRPlayer.Wait);
            }
        }
    }

    /// <summary>
    /// time is in milliseconds. For 125000, totalSecond is 125, minute 2 and second 5. Because 125
    /// is above 60, the deadline text shows minute minus one, 01:05, which is the time left until
    /// the 60-second mark. At 45 s the start text shows 00:45.
    /// </summary>
    void ShowCountDown(float time)
    {
        var totalSecond = time / 1000;
        var minute = (int) (totalSecond / 60);
        var second = (int) (totalSecond % 60);

        if (!txtCounter.transform.parent.gameObject.activeSelf)
        {
            txtCounter.transform.parent.gameObject.SetActive(true);
        }

        txtCounter.text = totalSecond > changeRoomStatusAt
            ? $"準備締切まで{FormatTime(minute - 1)}:{FormatTime(second)}"
            : $"ライド開始まで{FormatTime(minute)}:{FormatTime(second)}";

        txtStatus.text = totalSecond > changeStatusText ? "準備締切まで" : "ライド開始まで";

        // The ready button can be toggled only while more than changeRoomStatusAt seconds remain.
        btnReady.interactable = totalSecond > changeRoomStatusAt;

        // More than 960 seconds left means joining is too early. While the panel is visible, a
        // single popup sends the player back, and the early return skips the join and reminder
        // steps below.
        if (totalSecond - 60 > 900 && mainPanel.activeSelf)
        {
            if (!_isNotifyNeedWait15Minutes && !UIPopupManager._isShowPopup)
            {
                _isNotifyNeedWait15Minutes = true;
                Debug.LogError("Error: User is ShowCountDown");
                UIPopupManager.CreatePopup<UIPopupBase>("ライド開始時間の15分前までお待ちください。",
                    () => { HideJoinPanel(); }).SetTitle("エラー");
            }
            return;
        }
        else if (totalSecond <= changeRoomStatusAt && !_isCheckReady)
        {
            _isCheckReady = true;

            if (joinedPlayers.Where(x => x.Value.isReady).HasAtLeast(RuntimeData.currentFocusShareRide.minPlayer))
            {
                if (joinedPlayers.Any(x => x.Value.userId == RuntimeData.currentFocusShareRide.hostId && x.Value.isReady) && !isReady
                    && RuntimeData.user.info.userId != RuntimeData.currentFocusShareRide.hostId)
                {
                    CancelRegisterSR().Forget();
                    UIPopupManager.ClearAllPopup();
                    UIPopupManager.CreatePopup<UIPopupBase>("準備完了が未実行です。ライドを開始できません。")
                        .SetTitle("シェアライド");
                }
            }
        }

        // Pads to two digits: 5 gives "05" and 12 gives "12".
        string FormatTime(int data)
        {
            if (data >= 10)
            {
                return string.Format("{0}", data);
            }
            else
            {
                return string.Format("0{0}", data);
            }
        }

        //join game
        if (totalSecond <= joinGameAt && !_iStarted)
        {
            _iStarted = true;
            NotificationDetection.IsLockShareRide = true;
            RuntimeData.joinRoomTrackingTime = Time.realtimeSinceStartup;
            if (UIPopupManager._isShowPopup)
            {
                var popToFinish = SingletonMonoBehaviour<UIPopupManager>.Instance.GetComponentInChildren<UIPopupBase>();
                Destroy(popToFinish.gameObject);
                UIPopupManager._isShowPopup = false;
            }


            if (RuntimeData.user.info.userId == RuntimeData.currentFocusShareRide.hostId)
            {
                ShareRideStart();
            }
            else
            {
                StartCoroutine(FadeController.Instance.ScreenFadeIn(loading));
            }
        }
        //show noti
        if (totalSecond <= showNotiAt)
        {
            if (!_isNotify && !isReady)
            {
                _isNotify = true;
                UIPopupBase testPopup =
                    UIPopupManager.CreatePopup<UIPopupBase>("まもなくライドを開始します。準備完了ボタンを押してください。");
                
                if (testPopup)
                {
                    testPopup.SetTitle("シェアライド");
                }
            }
        }
        else
        {
            _isNotify = false;
        }
    }

    /// <summary>
    /// Fades the loading overlay and also deactivates it at once, so it is hidden immediately and
    /// not left to the fade.
    /// </summary>
    public void DisableLoadingPanel()
    {
        if (loading.activeSelf)
        {
            StartCoroutine(FadeController.Instance.ScreenFadeOut(loading, false));
            loading.SetActive(false);
        }
    }

    /// <summary>
    /// This hides the panel but stays in the lobby. The handlers are detached before
    /// currentFocusShareRide is cleared.
    /// </summary>
    public void HideJoinPanelWithoutLeave()
    {
        StartCoroutine(listSRController.ShowQuickLoad());
        FindObjectOfType<TemplateScreen>().ShowBtnBack(true);
        mainPanel.SetActive(false);
        SingletonMonoBehaviour<ScreenManager>.Instance.OpenGarageScreen(false);
        SingletonMonoBehaviour<ScreenManager>.Instance.OpenConnectDevicePopup(false);
        listSRController.ListSRInit();
        UnRegisterHandler();
        // LeaveLobby is not called here, so isReady keeps its value and the lobby connection stays
        // open.
        RuntimeData.currentFocusShareRide = null;
    }

    /// <summary>
    /// Leaves the lobby but keeps RuntimeData.currentFocusShareRide, unlike
    /// HideJoinPanelToListShareRide, and reopens the detail view of the ride.
    /// </summary>
    public void HideJoinPanel()
    {
        Debug.Log("<color=red>LOBBY LEAVE</color>");
        StartCoroutine(listSRController.ShowQuickLoad());
        LeaveLobby();
        FindObjectOfType<TemplateScreen>().ShowBtnBack(true);
        listSRController.ListSRInit();
        mainPanel.SetActive(false);
        SingletonMonoBehaviour<ScreenManager>.Instance.OpenGarageScreen(false);
        SingletonMonoBehaviour<ScreenManager>.Instance.OpenConnectDevicePopup(false);
        listSRController.ShowDetailShareRide(true);
    }

    /// <summary>
    /// LeaveLobby runs before the focused ride is cleared, so it still has the lobby state it
    /// needs; the ride list is then shown again.
    /// </summary>
    public void HideJoinPanelToListShareRide()
    {
        Debug.Log("<color=red>LOBBY LEAVE</color>");
        StartCoroutine(listSRController.ShowQuickLoad());
        LeaveLobby();
        FindObjectOfType<TemplateScreen>().ShowBtnBack(true);
        RuntimeData.currentFocusShareRide = null;
        listSRController.ListSRInit();
        mainPanel.SetActive(false);
        SingletonMonoBehaviour<ScreenManager>.Instance.OpenGarageScreen(false);
        SingletonMonoBehaviour<ScreenManager>.Instance.OpenConnectDevicePopup(false);
    }

    /// <summary>
    /// Clears ready, unhooks the lobby events, and leaves the lobby room, in that order.
    /// </summary>
    public void LeaveLobby()
    {
        isReady = false;
        UnRegisterHandler();
        RoomManager.LeaveLobby();
    }

    private void RegisterHandler()
    {
        RoomManagerSingleton.Instance.LobbyRoom.OnLobbyCountDown += ShowCountDown;
        RoomManagerSingleton.Instance.LobbyRoom.OnPlayerJoinSR += OnPlayerJoin;
        RoomManagerSingleton.Instance.LobbyRoom.OnPlayerLeaveSR += OnPlayerLeave;
        RoomManagerSingleton.Instance.LobbyRoom.OnUpdatePlayerState += UpdatePlayerReady;
        RoomManagerSingleton.Instance.LobbyRoom.OnCancelCourse += OnCancelCourse;
        RoomManagerSingleton.Instance.LobbyRoom.OnGameRoomCreated += OnGameRoomCreated;
        isJoinLobby = true;
    }

    private void UnRegisterHandler()
    {
        // Skips unhooking when the room manager or its lobby no longer exists, for example during
        // teardown from OnDisable.
        if (RoomManagerSingleton.Instance == null || RoomManagerSingleton.Instance.LobbyRoom == null) return;
        RoomManagerSingleton.Instance.LobbyRoom.OnLobbyCountDown -= ShowCountDown;
        RoomManagerSingleton.Instance.LobbyRoom.OnPlayerJoinSR -= OnPlayerJoin;
        RoomManagerSingleton.Instance.LobbyRoom.OnPlayerLeaveSR -= OnPlayerLeave;
        RoomManagerSingleton.Instance.LobbyRoom.OnUpdatePlayerState -= UpdatePlayerReady;
        RoomManagerSingleton.Instance.LobbyRoom.OnCancelCourse -= OnCancelCourse;
        RoomManagerSingleton.Instance.LobbyRoom.OnGameRoomCreated -= OnGameRoomCreated;
        isJoinLobby = false;
    }

    /// <summary>
    /// True between RegisterHandler and UnRegisterHandler, and read by callers through CheckJoinSR.
    /// </summary>
    private bool isJoinLobby = false;

    public bool CheckJoinSR()
    {
        return isJoinLobby;
    }

    /// <summary>
    /// Disabling the component always leaves the lobby and removes the side-menu subscriptions made
    /// in OnEnable.
    /// </summary>
    private void OnDisable()
    {
        if (SingletonMonoBehaviour<ScreenManager>.Instance)
        {
            SingletonMonoBehaviour<ScreenManager>.Instance.OpenGarageScreen(false);
            SingletonMonoBehaviour<ScreenManager>.Instance.OpenConnectDevicePopup(false);
        }
        Debug.Log("Out");
        LeaveLobby();
        if (leftBottomJoinSR)
        {
            leftBottomJoinSR.OnClickBtnPlayers -= OnClickBtnPlayers;
            leftBottomJoinSR.OnClickBtnGarage -= OnClickBtnGarage;
            leftBottomJoinSR.OnClickBtnDevices -= OnClickBtnDevices;
        }
    }

    /// <summary>
    /// Refreshes the labels from an edited ride without fetching players again; the participant
    /// count uses the cached currentSRPlayerNumber.
    /// </summary>
    public void UpdateSRInfo(ShareRideCourse srInfo)
    {
        txtCourseTitle.text = srInfo.title ?? "";
        txtCourseDescription.text = srInfo.description ?? "";
        txtListPlayer.text = $"参加者 {currentSRPlayerNumber}/{srInfo.maxPlayer}";
        txtStartTime.text = DateTime.Parse(srInfo.startAt).ToString("MM月dd日 HH:mm") ?? "";
        txtVideoTime.text = MyUtils.ConvertSecoundToTime(srInfo.course.videoTime, true);
        txtDistance.text = MyUtils.FormatCourseLength(srInfo.course.totalDistance);
    }

    /// <summary>
    /// Fills every course label from the focused ride and starts the host-name, image and player
    /// fetches without awaiting them.
    /// </summary>
    public void InitCoursesInfo()
    {
        var currentCourse = RuntimeData.currentFocusShareRide;
        var title = currentCourse.title ?? "";
        txtCourseTitle.text = title;
        txtCourseDescription.text = currentCourse.description ?? "";
        txtCourseName.text = currentCourse.course.name ?? "";
        GetHostName(currentCourse.hostId).Forget();
        txtHostName.text = "ホスト名 :";
        txtStartTime.text = DateTime.Parse(currentCourse.startAt).ToString("MM月dd日 HH:mm") ?? "";
        txtVideoTime.text = MyUtils.ConvertSecoundToTime(currentCourse.course.videoTime, true);
        txtDistance.text = MyUtils.FormatCourseLength(currentCourse.course.totalDistance);
        // Known slope codes are shown as localized words, and any other value is shown as
        // received.
        var slope = currentCourse.course.slopeType;
        switch (slope)
        {
            case "LOOSE":
                slope = "緩い";
                break;
            case "AVERAGE":
                slope = "平坦";
                break;
            case "SLOPE":
                slope = "厳しい";
                break;
        }
        txtSlope.text = slope;
        // A non-empty ride thumbnail is preferred. Otherwise the course image is loaded directly,
        // and a failed load clears the sprite.
        if (currentCourse.thumbnailUrl != null && currentCourse.thumbnailUrl != "")
            DownloadImage();
        else
        {
            Debug.Log("Get image here 2");
            SingletonMonoBehaviour<DownloadImageManager>.Instance.LoadImage(
                RuntimeData.currentFocusShareRide.course.imageUrl, (imgSprite, @params) =>
                {
                    Debug.Log("Get img     " + RuntimeData.currentFocusShareRide.course.imageUrl);
                    if (imgSprite != null)
                    {
                        courseImage.sprite = imgSprite;
                    }
                    else
                    {
                        courseImage.sprite = null;
                    }
                }, ImageAction.CROP, 580, 370, CacheType.Temp);
        }

        // Existing listeners are removed first so that calling InitCoursesInfo repeatedly does not
        // stack popup handlers.
        btnShowCourseDes.onClick.RemoveAllListeners();
        btnShowCourseDes.onClick.AddListener(() =>
        {
            if (string.IsNullOrEmpty(currentCourse.course.overview))
            {
                return;
            }
            msgPopup.text = currentCourse.description;
            titlePopup.text = "概要";
            objPopup.SetActive(true);
        });

        GetPlayers(currentCourse.id).Forget();
    }

    /// <summary>
    /// Tries the ride thumbnail first and falls back to the course image when the thumbnail gives
    /// no sprite. Both loads crop to 580 by 370 with a temporary cache, and the sprite is cleared
    /// if both fail.
    /// </summary>
    private void DownloadImage()
    {
        Debug.Log("Ádasđs");
        SingletonMonoBehaviour<DownloadImageManager>.Instance.LoadImage(
            RuntimeData.currentFocusShareRide.thumbnailUrl, (imgSprite, @params) =>
            {
                Debug.Log("Get img     " + RuntimeData.currentFocusShareRide.thumbnailUrl);
                if (imgSprite != null)
                {
                    courseImage.sprite = imgSprite;
                }
                else
                {
                    SingletonMonoBehaviour<DownloadImageManager>.Instance.LoadImage(RuntimeData.currentFocusShareRide.course.imageUrl,
                        (imgSprite1, a) =>
                        {
                            Debug.Log("Get img     " + RuntimeData.currentFocusShareRide.course.imageUrl);
                            if (imgSprite1 != null)
                            {
                                courseImage.sprite = imgSprite1;
                            }
                            else
                            {
                                courseImage.sprite = null;
                            }
                        }, ImageAction.CROP, 580, 370, CacheType.Temp);
                }
            }, ImageAction.CROP, 580, 370, CacheType.Temp);
    }

    /// <summary>
    /// A null search result leaves the label without a name.
    /// </summary>
    private async UniTask GetHostName(int hostId)
    {
        var res = await User.SearchPlayerById(hostId);
        if (res != null)
        {
            txtHostName.text = "ホスト名 : " + res.nickname;
        }
        else
        {
            txtHostName.text = "ホスト名 :";
        }
    }

    /// <summary>
    /// The profile panel is filled before the transition starts, so it opens already showing the
    /// player's data.
    /// </summary>
    private async UniTask GetPlayerInfor(int userId)
    {
        var res = await User.SearchPlayerById(userId);
        _playerInforSr.SetInforPlayer(res);
        StartCoroutine(FadeController.Instance.ScreenTransit(mainPanel, _playerInforSr.gameObject, true));
    }
}
