/*
 * Runs one ride scene from loading to result. On enable and start it sets up each canvas for the
 * current game mode, subscribes to game-room events and loads the course video, either from a
 * local file matched by course ID or from the stream URL. When the encoder reports the data video,
 * players are created. When the video reports loaded, PrepareStart runs once. For modes other than
 * Training, Race and ShareRide it runs its own timed countdown; otherwise the server's
 * OnWaitingTime ticks drive it. Both paths end by starting the timer loop and sending START to the
 * room, and the room's finish event opens the result screen for the mode. Spectator view
 * switching, item-skill messages and the showroom avatar also live here, and the static
 * playerStats is shared and reset in OnDestroy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using UniRx.Async;
using WELVOVEX;
using Galvivio;
using Networking;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;
using jp.co.galvivio.Application.RoomManagement;
using LucidSightTools;
using UnityEngine.EventSystems;
using Zenject;


/// <summary>
/// Reached through the singleton Instance. The [Inject] members are filled by Zenject after
/// construction, so they stay null until injection has run.
/// </summary>
public class GameController : SingletonMonoBehaviour<GameController>
{
	#region Field

	/// <summary>
	/// Receives (isLocalPlayer, player name) whenever the followed player changes, and (true, null)
	/// on return to the free spectator view.
	/// </summary>
	public Action<bool, string> OnSelectPlayer;
	public GameObject[] TeamAvatars;
	/// <summary>
	/// Flat occupancy table with TOTAL_ROAD_LANE slots per road at index road * 3 + lane. With 100
	/// slots, roads 0 to 32 have all three lanes (road 32, lane 2 is index 98), and a higher index
	/// throws.
	/// </summary>
	public bool[] ArrayRoadLane = new bool[100];

	[SerializeField] private Canvas canvasMain;
	[SerializeField] private NewStatsComponent newStatsComponent;
	[SerializeField] private Canvas canvasResult;
	[SerializeField] private Canvas canvasResultShareRide;
	[SerializeField] private Canvas canvasLoading;
	[SerializeField] private GraphComponent graphSpeed;
	[SerializeField] private GraphComponent graphCalo;
	[SerializeField] private GraphComponent graphCadence;
	[SerializeField] private Text textCountStart;
	[SerializeField] private Text textCountTime;
	[SerializeField] private Text textCurrentRank;
	[SerializeField] private Button btnBackMainPlayer;
	[SerializeField] private GameObject groupControllerDemo;
	[SerializeField] private GameObject viewForPlayer;
	[SerializeField] private ProcessVideo processVideo;
    [SerializeField] private GameObject LiveChat;
    [SerializeField] private GameObject InfoCanvas;
    [SerializeField] private GameObject NotiCanvas;
    [SerializeField] private GameObject MapHolder;
    [SerializeField] private GameObject PlayerListHolder;
    [SerializeField] private GameObject Meter;

    [SerializeField] private Text InfoCanvasTitle;    
    [SerializeField] private Text CountDownTimerUI;
    [SerializeField] private Text RaceTitle;
    [SerializeField] private Text Overview;
    public Text PlayerJoin;
    [SerializeField] private GameObject Minimap;

    [SerializeField] private Menu gameMenu;
    [SerializeField] private ListPlayerPanel listPlayerPanel;
    [SerializeField] private RuntimeAnimatorController animator;
    [SerializeField] private RuntimeAnimatorController oldAnimator;
    [SerializeField] private Transform parentModel;
    [SerializeField] private PostProcessVolume postProcessVolume;
    [SerializeField] private ChooseItemScreen chooseItemScreen;
    [SerializeField] private CountDownUIControl countDownUI;
    /// <summary>
    /// Field injection writes these readonly fields through the container, not through a
    /// constructor.
    /// </summary>
    [Inject] private readonly ItemSkillResolver itemSkillResolver;
    [Inject] private readonly ConfigDataManager configDataManager;
    [Inject] private readonly DiContainer _container;
    [SerializeField] private ShareRideLikeController _likeController;

    /// <summary>
    /// Created from _voiceCallPrefab only when the voice room reports ready, then attached to that
    /// room.
    /// </summary>
    private WELVOVEXVoiceCallController _voiceCallController;
    [SerializeField] private WELVOVEXVoiceCallController _voiceCallPrefab;
    private bool IsVoiceChatConnected;
    /// <summary>
    /// These flags make each countdown step in OnWaitingTime fire only once, even though the server
    /// sends many ticks.
    /// </summary>
    private bool _isHideInfoCanvas;
    private bool _isChangeNotiCanvas;
    private bool _isHideNotiCanvas;
    private bool _isShowReady;
    /// <summary>
    /// Blocks a new countdown image until the shown second has passed; OnWaitingTime re-arms it.
    /// </summary>
    private bool canSetAnimCountdown = true;
    /// <summary>
    /// Holds one cached skill instance per item type. OnUseItem creates entries on first use, and
    /// SyncItem clears them all.
    /// </summary>
    private Dictionary<MasterItemType, IItemSkill> dicItemSkill = new Dictionary<MasterItemType, IItemSkill>();

    public const string TEXT_POPUP_PURCHASE = "サブスクリプション購入により、全てのコースのライドが可能となります。購入しますか？";
    /// <summary>
    /// Stride of ArrayRoadLane: lanes per road.
    /// </summary>
    public const int TOTAL_ROAD_LANE = 3;
	public bool isMiddleQuit;
	public ResultGame bestResult;

    [SerializeField] public List<PlayerResultSlot> newListPlayer = new List<PlayerResultSlot>();
	public List<Player> players = new List<Player>();
	private List<Likechat> ChatStorage;
	private CustomPlayer customPlayer;
	private Canvas canvasVideo;
	private CoroutineUtils coroutineUtilsCountTime;
	/// <summary>
	/// Stays false until the server countdown reaches 5 seconds; after that, OnWaitingTime takes
	/// its per-second branch instead of the label branch.
	/// </summary>
	private bool FirstTime = false;
	/// <summary>
	/// Elapsed ride time in whole seconds, taken from the followed player's time in milliseconds.
	/// </summary>
	public int timeCount;
    private int currentPlayerRank;
	private BikePlayer[] bikePlayers;
    private GameObject Spectator;
    private bool isRacing = false;
    /// <summary>
    /// Guards PrepareStart, because the video-loaded event can arrive more than once.
    /// </summary>
    private bool isPrepareDone;
    private CustomPlayer ShowRoomModel;
    public int TimeCount => timeCount;
    /// <summary>
    /// Challenges announced by the room; OnChallengeComplete looks up successes here by id.
    /// </summary>
    private List<ChallengeStartData> ListChallenge = new List<ChallengeStartData>();
    /// <summary>
    /// Successful challenges. A non-empty list tells the share-ride result screen that at least one
    /// challenge succeeded.
    /// </summary>
    private List<ChallengeStartData> ListChallengeSuccess = new List<ChallengeStartData>();
    /// <summary>
    /// Set only at the end of the local countdown in PrepareStart.
    /// </summary>
    private bool _isRealyStartGame = false;
    public bool IsRacing => isRacing;
    public bool IsRealyStartGame => _isRealyStartGame;
    /// <summary>
    /// Seconds after the local start before _isStartGamePassSomeSeconds becomes true.
    /// </summary>
    private float _gameStartTimeNeedPass = 4f;
    private bool _isStartGamePassSomeSeconds = false;
    public bool IsStartGamePassSomeSeconds => _isStartGamePassSomeSeconds;

    /// <summary>
    /// Evaluates Camera.main on every access, so a camera swap is picked up.
    /// </summary>
    private Camera mainCamera => Camera.main;

    /// <summary>
    /// Example: road 2, lane 1 reads slot 2 * 3 + 1 = 7.
    /// </summary>
    public bool IsFullLane(int indexRoad, int indexLane)
    {
	    return ArrayRoadLane[indexRoad * TOTAL_ROAD_LANE + indexLane];
    }

    /// <summary>
    /// Goes through the Zenject container so that [Inject] members of the spawned objects get
    /// filled.
    /// </summary>
    public GameObject InstantiatePrefab(GameObject prefab)
    {
	    return _container.InstantiatePrefab(prefab);
    }
    
    /// <summary>
    /// Write-only. Turning it on enables the post-process volume, and turning it off disables it.
    /// </summary>
    public bool IsBlockView
    {
	    set => postProcessVolume.enabled = value;
    }
    
    /// <summary>
    /// If the course ID string does not parse, courseId stays 0 and the request is sent with 0. The
    /// local bestResult shadows the field, hence the explicit this.
    /// </summary>
    public virtual async UniTask GetBestCourse()
    {
	    var courseId = 0;
	    Int32.TryParse(RuntimeData.courseInfo.ID, out courseId);
	    var bestResult = await Api.Courses.GetTraningBestResult(courseId);
	    this.bestResult = bestResult;
    }

#endregion

    public List<bool> _overtakingLane = new List<bool>() { false, false, true };
    /// <summary>
    /// True only in Race mode, when the focused course has item flag 1 and the user type is not 1.
    /// A null course gives null, which is not 1, so the result is false.
    /// </summary>
    public bool IsUseItem
	{
        get {
            if (RoomManager.mode == (int)GameMode.Race)
                if (RuntimeData.curentFocusCourse?.item == 1)
                    return RuntimeData.user.type != 1;
            return false;
        }
	}
	/// <summary>
	/// Static, so every instance shares it. OnDestroy replaces it so the next scene starts from
	/// zero.
	/// </summary>
	public static PlayerStats playerStats = new PlayerStats();

    /// <summary>
    /// Uses the same index formula as IsFullLane.
    /// </summary>
    public void SetRoadLane(int indexRoad, int indexLane, bool isFull)
    {
	    ArrayRoadLane[indexRoad * TOTAL_ROAD_LANE + indexLane] = isFull;
    }
    /// <summary>
    /// Live chat is shown only in Training and Race. The info and notice canvases show only for
    /// user type 0 in Training, Race, ShareRide and GhostRace. The two event subscriptions made
    /// here are removed in OnDisable, so toggling the object does not stack handlers.
    /// </summary>
    private void OnEnable()
    {
        LiveChat.SetActive(RoomManager.mode == (int)GameMode.Training || RoomManager.mode == (int)GameMode.Race);
        if (RoomManager.mode == (int)GameMode.ShareRide)
            InfoCanvasTitle.text = RuntimeData.currentFocusShareRide.title;
        else
            InfoCanvasTitle.text = RuntimeData.courseInfo.Name;
        InfoCanvas.SetActive((RoomManager.mode == (int) GameMode.Training ||
                              RoomManager.mode == (int) GameMode.Race ||
                              RoomManager.mode == (int) GameMode.ShareRide ||
                              RoomManager.mode == (int) GameMode.GhostRace) &&
                             RuntimeData.user.type == 0);
        NotiCanvas.SetActive((RoomManager.mode == (int)GameMode.Training ||
                              RoomManager.mode == (int)GameMode.Race ||
                              RoomManager.mode == (int)GameMode.ShareRide ||
                              RoomManager.mode == (int)GameMode.GhostRace) &&
                             RuntimeData.user.type == 0);
        // Takes the first Canvas under the main camera, including inactive ones. CreateInfo
        // parents player labels to it.
        canvasVideo = mainCamera.GetComponentInChildren<Canvas>(true);
        CourseDataEncoder.OnCreateDataVideoSuccess += OnReady;
        // Replaces the serialized reference with the CountDownUIControl found above the countdown
        // text.
        countDownUI = textCountStart.GetComponentInParent<CountDownUIControl>();
        RoomManager.OnVoiceRoomReady += OnVoiceChatRoomReady;
        // Started without awaiting, so OnEnable does not wait for the network call.
        GetBestCourse().Forget();
    }

    private void OnDisable()
    {
        CourseDataEncoder.OnCreateDataVideoSuccess -= OnReady;
        RoomManager.OnVoiceRoomReady -= OnVoiceChatRoomReady;
    }

    /// <summary>
    /// Example: share ride id 42 gives roomName "Room-42" and connects as "VOICE_Room-42" with the
    /// user's id, nickname and access token.
    /// </summary>
    private void JoinVoieChatRoom()
    {
        var userInfo = new Dictionary<string, object>();
        userInfo.Add("userId", RuntimeData.user.info.userId);
        userInfo.Add("name", RuntimeData.user.info.nickname);
        var roomName = $"Room-{RuntimeData.currentFocusShareRide.id}";
        userInfo.Add("roomName", roomName );
        userInfo.Add("userToken", RuntimeData.user.AccessToken);
        RoomManager.QuickConnect("VOICE_" + roomName, userInfo, Room.VOICE_ROOM);
    }

    private void OnVoiceChatRoomReady()
    {
        Debug.Log("VOICE CHAT CONNECT SUCCESS!");
        // Each ready event instantiates a new controller from the prefab.
        _voiceCallController = Instantiate(_voiceCallPrefab);
        RoomManager.Instance.VoiceRoom.Attach(_voiceCallController);
    }

    private void OnGameRoomReady()
    {
        Debug.Log("CONNECT SERVER SUCCESS!");
    }

    /// <summary>
    /// Fired by CourseDataEncoder once the data video is built; it kicks off player creation.
    /// </summary>
    private void OnReady()
    {
        Debug.Log("CREAT MAP VIDEO DONE!");
        StartCoroutine(CreatAllPlayer());
    }

    /// <summary>
    /// PrepareStart ignores repeated calls. The item picker opens only if racing has not begun yet,
    /// because OnStartRacing sets isRacing.
    /// </summary>
    private void OnVideoLoaded()
    {
        Debug.Log("$$$================= OnVideoLoaded");
        PrepareStart();
        if (!isRacing)
        {
	        OpenSelectItemView();
        }
    }

    private IEnumerator CreatAllPlayer()
    {
        // Waits one second before PlayerManager builds every player against the video processor.
        yield return new WaitForSeconds(1f);
        PlayerManager.Instance.CreateAllPlayer(processVideo);
    }
    public void setSpectator(GameObject specSoul)
    {
        Spectator = specSoul;
    }

    /// <summary>
    /// Shows the loading canvas at once; PrepareStart fades it out through HideLoading.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        if (canvasLoading)
            canvasLoading?.gameObject.SetActive(true);

        _likeController = FindObjectOfType<ShareRideLikeController>();
    }

    /// <summary>
    /// Runs as async void, so its work is not awaited by Unity. It keeps the device awake and
    /// resets the timer to 0. The demo controls show only for test users while BLE is in demo mode.
    /// </summary>
    private async void Start()
    {
	    SleepPreventer.PreventSleep();
        timeCount = 0;
        ShowTextCountTime(timeCount);
        groupControllerDemo.SetActive(RuntimeData.user.info.isTest == 1 && BLEManager.Instance.IsDemo);

        // All ten room subscriptions made here are removed in OnDestroy.
        RoomManager.Instance.GameRoom.OnChalengeStart += OnChallengeStart;
        RoomManager.Instance.GameRoom.OnChallengeComplete += OnChallengeComplete;
        RoomManager.Instance.GameRoom.OnStartRacing += OnStartRacing;
        RoomManager.Instance.GameRoom.OnRankingChange += UpdateRank;
        RoomManager.Instance.GameRoom.OnPublisherFinishGame += ShowFinishGame;
        RoomManager.Instance.GameRoom.onChatReceived += showLiveChat;
        RoomManager.Instance.GameRoom.onCutInReceived += showCutIn;
        RoomManager.Instance.GameRoom.OnPublisherUseItem += OnUseItem;
        RoomManager.Instance.GameRoom.OnWaitingTime += OnWaitingTime;
        RoomManager.Instance.GameRoom.onMessageReceived += OnReceiveMessage;

        if (RoomManager.mode == (int)GameMode.ShareRide && RuntimeData.currentFocusShareRide.isActiveVoiceChat)
        {
            JoinVoieChatRoom();
        }
        
        // Needs a HistoryStatusBoard in the scene, because the result of FindObjectOfType is used
        // directly. The board is visible only in ShareRide.
        FindObjectOfType<HistoryStatusBoard>().gameObject.SetActive(RoomManager.mode == (int) GameMode.ShareRide);

        SoundManager.Instance.StopBackgroundMusic();
        // Runs without being awaited; the video setup continues while Start finishes.
        SetupDomeVideo();
        btnBackMainPlayer.onClick.AddListener(() => { BackMainPlayer(); });
        btnBackMainPlayer.gameObject.SetActive(false);
        textCurrentRank.transform.parent.gameObject.SetActive(false);
        SoundManager.Instance.PlayBackgroundMusic(2);
        // In Training and Race, users whose type is not 1 get the course title and overview and a
        // shifted layout. Type 1 hides the menu and timer, centres the minimap and preloads item
        // skills.
        if (RoomManager.mode == (int) GameMode.Training || RoomManager.mode == (int) GameMode.Race)
        {
            if (RuntimeData.user.type != 1)
            {
                RaceTitle.text = RuntimeData.curentFocusCourse.name;
                Overview.text = RuntimeData.curentFocusCourse.overview;
                // Player count as it is in the panel when Start runs; it does not update later
                // here.
                PlayerJoin.text = $"<size=30>{listPlayerPanel.playerItems.Count}</size> 入";
                MapHolder.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 206);
                PlayerListHolder.GetComponent<RectTransform>().anchoredPosition = new Vector2(606, 0);
                Meter.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 350);
                LiveChat.SetActive(false);
            }
            else
            {
                gameMenu.HideMenuBtn();
                textCountTime.transform.parent.gameObject.SetActive(false);
                minimapSetOrigin();
                chooseItemScreen.ItemSkillController.LoadAll();
            }
        }

        // GhostRace shows intro and notice content at once. Setting _isChangeNotiCanvas stops
        // OnWaitingTime from showing the notice a second time.
        if (RoomManager.mode == (int)GameMode.GhostRace)
        {
            BikePlayer.LOCAL_LANE_INDEX_DEFAULT = 0;
            _isChangeNotiCanvas = true;
            InfoCanvas.GetComponent<IntroCavasManager>().DisplayIntroContent();
            NotiCanvas.GetComponent<NotiCanvasManager>().DisplayNotiContent();
        }
    }

    public async void SetupDomeVideo()
    {
        Debug.Log("$$$================= SetupDomeVideo");
        // The videos folder is made first, as a fresh install has none. Course videos are
        // matched by the file name prefix "<course ID>_".
        Directory.CreateDirectory(Application.persistentDataPath + "/Courses/Videos/");
        // The folder is listed before waiting for courseInfo, so a file added during the wait is
        // not seen.
        var allTextures = Directory.GetFiles(Application.persistentDataPath + "/Courses/Videos/").ToList();
        var videoFiles = new List<string>();
        allTextures.ForEach(file => videoFiles.Add(Path.GetFileNameWithoutExtension(file)));
        Func<bool> condition = () => RuntimeData.courseInfo != null;
        
        await UniTask.WaitUntil(condition);
        // Example: for course ID "12", any file whose name starts with "12_" counts as a local
        // video.
        var video_exist = videoFiles.Any(x => x.StartsWith(RuntimeData.courseInfo.ID + "_"));

        if (!video_exist)
        {
            Debug.Log("$$$================= SetupDomeVideo No video with path " + string.Format(StringManager.VIDEO_PATH,  Application.persistentDataPath , RuntimeData.courseInfo.ID) +
                " exist      StreamVideo = " + RuntimeData.courseInfo.StreamVideo);
            processVideo.SetupVideo(RuntimeData.courseInfo.StreamVideo, true);
        }
        else
        {
            // Picks the "_360_" variant for 360 courses and the other tagged variant otherwise.
            // The first match in directory order wins.
            var exactly = RuntimeData.courseInfo.isRace360
                ? videoFiles.FirstOrDefault(x => x.StartsWith(RuntimeData.courseInfo.ID + "_360_"))
                : videoFiles.FirstOrDefault(x => x.StartsWith(RuntimeData.courseInfo.ID + "_通常_"));

            var VideoUrl = string.Format(StringManager.VIDEO_PATH,Application.persistentDataPath,exactly);

            Debug.Log("$$$================= SetupDomeVideo VIDEO URL: " + VideoUrl + "  Stream Video: " + RuntimeData.courseInfo.StreamVideo);
            processVideo.SetupVideo(VideoUrl, false);
        }
        // Subscribes only after the player reports prepared. OnDestroy removes this handler.
        await UniTask.WaitUntil(() => processVideo.IsPrepared);
        processVideo.OnLoadVideoSuccess += OnVideoLoaded;
    }

    /// <summary>
    /// Searches inactive objects too, so hidden map markers can be shown again.
    /// </summary>
    public void DisplayPosPlayer(bool isShow)
    {
        var posPlayers = FindObjectsOfType<PosPlayerOnMapComponent>(true);
        if (posPlayers == null)
        {
            return;
        }
        foreach (var playerPos in posPlayers)
        {
            Debug.Log(playerPos.name);
            playerPos.gameObject.SetActive(isShow);
        }
    }

    private void showLiveChat(Likechat newchat)
    {
        // Rich text: the announcer name is shown in grey, followed by the message.
        var mess = "<color=#444>" + newchat.announcerName + ":</color> " + newchat.messageText;
        FindObjectOfType<LivechatManager>().SendMessageToChat(mess);
    }

    private void showCutIn(CutIn newMess)
    {
        FindObjectOfType<CutInManager>().ShowCutIn(newMess.image, newMess.msg);
    }
    
    /// <summary>
    /// In Ghost mode the rank box is always hidden, whatever isShow says.
    /// </summary>
    public void ShowRank(bool isShow)
    {
        if (RoomManager.mode != (int) GameMode.Ghost)
        {
            textCurrentRank.transform.parent.gameObject.SetActive(isShow);
        }
        else
        {
            textCurrentRank.transform.parent.gameObject.SetActive(false);
        }
    }

    public InfomationComponent CreateInfo(Transform biker)
    {
        // Spawned under the video canvas so the label renders with the video and follows the given
        // biker.
        InfomationComponent info = Instantiate(AssetModels.Instance.InfoPrefab, canvasVideo.transform);
        info.Target = biker;
        info.CanvasVideo = canvasVideo;
        return info;
    }

    private void Update()
    {
        // For user type 1 with no player selected, the minimap is re-centred on the course start
        // every frame.
        if (RuntimeData.user.type == 1)
            if (currentView == null)
            {
                minimapSetOrigin();
            }
        
        if (Input.GetKeyDown(KeyCode.O))
        {
            SpeedImmediateUp();
        }
    }

    /// <summary>
    /// Shows only bikes whose CurrentLength is at most 15 and hides the rest.
    /// </summary>
    private void HidePlayerInSpectator()
    {
        if (bikePlayers == null)
        {
            return;
        }
        foreach (var item in bikePlayers)
        {
            item.ShowModel(item.CurrentLength <= 15f);
        }
    }
    
    [ContextMenu("Test Speed up")]
    public void SpeedImmediateUp()
    {
    }

    /// <summary>
    /// Clamped at 80: a speed of 79.5 becomes 80.5, then 80.
    /// </summary>
    public void SpeedUp()
    {
        playerStats.Speed++;

        if (playerStats.Speed > 80f)
        {
            playerStats.Speed = 80f;
        }
    }

    /// <summary>
    /// Clamped at 0: a speed of 0.5 becomes -0.5, then 0.
    /// </summary>
    public void SpeedDown()
    {
        playerStats.Speed--;

        if (playerStats.Speed < 0f)
        {
            playerStats.Speed = 0f;
        }
    }

    /// <summary>
    /// Setting isRacing stops a later OnVideoLoaded from opening the item picker. Ghost ranking
    /// entry i is paired with the i-th BikePlayer that FindObjectsOfType returns.
    /// </summary>
    private void OnStartRacing(GameRoomState state)
    {
        if (!isPrepareDone)
        {
            Debug.Log("%%% START GAME ROOM");
        }
        isRacing = true;
        if (PlayerManager.Instance)
            PlayerManager.Instance.OnStartRacing(state);
        bikePlayers = FindObjectsOfType<BikePlayer>();
        for (int i = 0; i < RuntimeData.ghostRankingList.Count; i++)
        {
            RuntimeData.ghostRankingList[i].bikePlayer = GetBikePlayer(i);
        }
    }

    /// <summary>
    /// An index outside the array gives a new BikePlayer object rather than null, so callers always
    /// receive an object.
    /// </summary>
    public BikePlayer GetBikePlayer(int index)
    {
        if (bikePlayers == null || bikePlayers.Length == 0 || bikePlayers.Length <= index)
        {
            Debug.LogError("bikePlayers null");
            return new BikePlayer();
        }   
        return bikePlayers[index];
    }

    /// <summary>
    /// waitingTime is in milliseconds. Example: 65300 gives s = 5300 / 1000 = 5 and m = 1, so 65
    /// seconds total. Before the 5-second mark only the label updates; at 6 seconds the intro and
    /// notice content appear once. At 5 seconds BLE is reset and the countdown UI shows. Later
    /// ticks feed the countdown image, and at 0 the race starts once.
    /// </summary>
    private void OnWaitingTime(float waitingTime)
    {
        var s =  (int)((waitingTime % 60000) / 1000);
        var m =  (int)(waitingTime / 60000);
        var timeTotalCountDown = m *60+s ;
       
        if (FirstTime == false)
        {

            // A minute value of 10 or more is written without the leading zero. Example: m = 1, s
            // = 5 shows 00:01:05.
            if (m > 9)
            {
                CountDownTimerUI.text = s > 9 ? $"ライド開始まであと00:{m}:{s}" : $"ライド開始まであと00:{m}:0{s}";
            }
            else
            {
                CountDownTimerUI.text = s > 9 ? $"ライド開始まであと00:0{m}:{s}" : $"ライド開始まであと00:0{m}:0{s}";
            }

            if (timeTotalCountDown <= 6 && _isHideInfoCanvas == false)
            {
                _isHideInfoCanvas = true;
                InfoCanvas.GetComponent<IntroCavasManager>().DisplayIntroContent();
            }

            if (timeTotalCountDown <= 6 && _isChangeNotiCanvas == false)
            {
	            _isChangeNotiCanvas = true;
                NotiCanvas.GetComponent<NotiCanvasManager>().DisplayNotiContent();
            }

            // Setting FirstTime here moves the following ticks to the countdown branches below.
            if (timeTotalCountDown <= 5 && !_isShowReady)
            {
                BLEManager.Instance.ResetData();
                BLEManager.Instance.StartInBikeDoor();
                _isShowReady = true;
                FirstTime = true;
                if (RoomManager.mode != (int)GameMode.ShareRide)
                {
                    LiveChat.SetActive(true);
                }
                DisplayPosPlayer(true);
                gameMenu.HideMenuBtn();
                chooseItemScreen.OnClose();
                textCountStart.gameObject.SetActive(false);
                textCountStart.transform.parent.gameObject.SetActive(true);
                countDownUI.Show();
                countDownUI.canAnim = true;
            }
        }
        else if (_isShowReady && timeTotalCountDown >= 1)
        {
            if (canSetAnimCountdown)
            {
                canSetAnimCountdown = false; 
                textCountStart.text = timeTotalCountDown.ToString();
                countDownUI.SetImageCount(timeTotalCountDown);
            }
            else
            {
                if (timeTotalCountDown < countDownUI.CurrentCountdownTime)
                    canSetAnimCountdown = true;
            }
        }
        else if (timeTotalCountDown <= 0 && _isHideNotiCanvas == false)
        {
            _isHideNotiCanvas = true;
            NotiCanvas.GetComponent<NotiCanvasManager>().HideNotiContent();
            textCountStart.gameObject.SetActive(false);
            textCountStart.transform.parent.gameObject.SetActive(false);
            countDownUI.canAnim = false;
            StartLoop(0.05f);
            RoomManager.Instance.GameRoom.Send(RoomConfig.SyncMessage.START.ToString(), true);
        }
    }

    /// <summary>
    /// The first call snapshots the panel's players; in GhostRace while ghost racing, only the
    /// local player is kept. Later calls refresh existing entries by sessionId, and panel players
    /// not already in the list are not added.
    /// </summary>
    public void SavePlayerItems(Player playerFinish)
    {
        if (players.Count <= 0)
        {
            foreach (var item in listPlayerPanel.playerItems)
            {
                if (RoomManager.mode == (int)GameMode.GhostRace && SingletonMonoBehaviour<PlayerManager>.Instance.IsGhostRacingMode && !item.player.isLocalPlayer )
                {
                } else {
                    players.Add(item.player);
                }
            }
        }
        else
        {
            for (int i = 0; i < players.Count; i++)
            {
                for (int j = 0; j < listPlayerPanel.playerItems.Count; j++)
                {
                    if (players[i].sessionId == listPlayerPanel.playerItems[j].player.sessionId)
                    {
                        players[i] = listPlayerPanel.playerItems[j].player;
                    }
                }
            }
        }
        foreach (var p in players)
        {
            Debug.Log($"SAVE " + p.name + "/" + p.rank);
        }

        UpdateEventResult(playerFinish);
    }

    /// <summary>
    /// Fades the loading canvas in through FadeController; it is skipped when no loading canvas is
    /// assigned.
    /// </summary>
    public void ShowLoading()
    {
        Debug.Log("$$$================= ShowLoading");
        if (canvasLoading)
        {
            StartCoroutine(FadeController.Instance.ScreenFadeIn(canvasLoading.gameObject));
        }
    }

    /// <summary>
    /// Fades the loading canvas out through FadeController; it is skipped when no loading canvas is
    /// assigned.
    /// </summary>
    public void HideLoading()
    {
        Debug.Log("$$$================= HideLoading");
        if (canvasLoading)
        {
            StartCoroutine(FadeController.Instance.ScreenFadeOut(canvasLoading.gameObject));
        }
    }

    /// <summary>
    /// Runs its body only once. Modes other than Training, Race and ShareRide count down locally: a
    /// 3-tick pre-countdown, then a 5-tick countdown over 5 seconds. In Ghost mode the second stage
    /// has 0 ticks and 0 seconds. The three server-driven modes only reset the timer and hide the
    /// loading and countdown UI, leaving the countdown to OnWaitingTime.
    /// </summary>
    public void PrepareStart()
    {
        if (isPrepareDone)
        {
            return;
        }
        isPrepareDone = true;
        Debug.Log("$$$================= PREPARE START");
        if (RoomManager.mode != (int)GameMode.Training && RoomManager.mode != (int)GameMode.Race && RoomManager.mode != (int)GameMode.ShareRide)
        {
            timeCount = 0;
            ShowTextCountTime(timeCount);

            float totalTimePre = 3;
            int repeatPre = 3;

            float totalTime = 5;
            int totalRepeat = 5;

            // Ghost mode also skips StartRace, so its rank box stays as Start left it.
            if (RoomManager.mode == (int)GameMode.Ghost)
            {
                totalRepeat = 0;
                totalTime = 0;
            }

            textCountStart.gameObject.SetActive(false);
            textCountStart.transform.parent.gameObject.SetActive(true);

            if (RoomManager.mode != (int)GameMode.Ghost)
            {
                StartRace();
            }
            
            HideLoading();


            BLEManager.Instance.ResetData();
            BLEManager.Instance.StartInBikeDoor();
            countDownUI.Show(isShow: false);
            
            // The completion delegate runs the same start steps as the zero branch of
            // OnWaitingTime. It also marks the real start and, after _gameStartTimeNeedPass
            // seconds, the settled start.
            CoroutineUtils.CreateCoroutineByTotalTime(totalTimePre, repeatPre, () =>
            {
                countDownUI.Show();

                CoroutineUtils.CreateCoroutineByTotalTime(totalTime, totalRepeat, () =>
                {
                    _isHideNotiCanvas = true;
                    NotiCanvas.GetComponent<NotiCanvasManager>().HideNotiContent();
                    textCountStart.gameObject.SetActive(false);
                    textCountStart.transform.parent.gameObject.SetActive(false);
                    countDownUI.canAnim = false;
                    StartLoop(0.05f);
                    RoomManager.Instance.GameRoom.Send(RoomConfig.SyncMessage.START.ToString(), true);
                    _isRealyStartGame = true;
                    CoroutineUtils.CreateCoroutine(_gameStartTimeNeedPass, () =>
                    {
                        _isStartGamePassSomeSeconds = true;
                    });
                }, tick =>
                {
                    // Example: tick 2 of the 5-second stage shows 3.
                    textCountStart.text = (totalTime - tick).ToString() ?? "";
                    countDownUI.SetImageCount(totalTime - tick);
                    countDownUI.canAnim = true;
                });
            }, tick =>
            {
                // Label counts the pre-countdown plus the 5-second stage. Example: tick 1 gives 3
                // - 1 + 5 = 7.
                CountDownTimerUI.text = $"ライド開始まであと00:00:0{totalTimePre - tick + 5}";
            });
        }
        else
        {
            timeCount = 0;
            ShowTextCountTime(timeCount);
            if (RoomManager.mode != (int) GameMode.Ghost)
            {
                StartRace();
            }
            else
            {
                textCurrentRank.transform.parent.gameObject.SetActive(false);
            }

            HideLoading();
            countDownUI.Show(isShow: false);
        }
        
        // Logs the mode's load time as an error when more than 2 seconds have passed since the
        // room join was tracked.
        if ((Time.realtimeSinceStartup - RuntimeData.joinRoomTrackingTime) > 2f) 
        {
	        Debug.LogError($"{((GameMode)RoomManager.mode).ToString()}_LoadingTime: {Time.realtimeSinceStartup - RuntimeData.joinRoomTrackingTime}");
        }
    }

    private void StartRace()
    {
        // The rank box is hidden in Normal mode. In GhostRace it shows only while ghost racing or
        // racing against NPCs, and in every other mode it shows.
        textCurrentRank.transform.parent.gameObject.SetActive(RoomManager.mode != (int) GameMode.Normal &&
                                                                (RoomManager.mode !=
                                                                 (int) GameMode.GhostRace
                                                             || (RoomManager.mode == (int)GameMode.GhostRace &&
                                                                 (SingletonMonoBehaviour<PlayerManager>.Instance.IsGhostRacingMode ||  SingletonMonoBehaviour<PlayerManager>.Instance.IsRacingWithNPC))));
    }

    /// <summary>
    /// Every timestep seconds the timer is refreshed from the local biker's time in milliseconds,
    /// truncated to seconds: 65432 ms becomes 65. The handle is kept so ProcessFinishGame can stop
    /// it.
    /// </summary>
    public void StartLoop(float timestep = 0.05f)
    {
        coroutineUtilsCountTime = CoroutineUtils.CreateCoroutineRepeat(timestep, tick =>
        {
            timeCount = (int)SingletonMonoBehaviour<PlayerManager>.Instance.LocalBiker.controller.Player.time/1000;
            ShowTextCountTime(timeCount);
            float currentDistance = playerStats.Watt;
            float currentCalo = playerStats.Cadence;
            float currentSpeed = playerStats.Speed;
        });
    }

    /// <summary>
    /// Returns whole seconds, widened to float.
    /// </summary>
    public float GetResultTime()
    {
        var resultTime = (int)timeCount;
        return resultTime;
    }

    private void ShowTextCountTime(int second)
    {
        textCountTime.text = MyUtils.ConvertSecoundToTime(second, true);
    }

    public void ShowFinishGame(ResultGame resultGame)
    {
        ProcessFinishGame(resultGame);
    }

    public void SetPlayerSpeed(int speed)
    {
        playerStats.Speed = speed;
    }

    /// <summary>
    /// When the reported mileage reaches the course length, it first waits for video syncing to
    /// stop. GhostRace finishes the biker before ending the video and uses the normal result
    /// canvas. Other modes end the video first and use the share-ride canvas, passing whether any
    /// challenge succeeded. In both branches the timer loop stops last.
    /// </summary>
    async void ProcessFinishGame(ResultGame resultGame)
    {
        if (resultGame.mileages >= CourseDataEncoder.Instance.lengthCourse)
        {
            await UniTask.WaitUntil(() => processVideo.IsSyncVideo == false);
        }
        playerStats.Speed = 0;
        if (RoomManager.mode == (int)GameMode.GhostRace)
        {
            PlayerManager.Instance.LocalBiker.SetFinishGame();
            processVideo.OnEndCourse();
            canvasResult.GetComponent<ResultScreen>().ShowResultAsync(resultGame, false);
            coroutineUtilsCountTime?.Stop();
        }
        else
        {
            processVideo.OnEndCourse();
            PlayerManager.Instance.LocalBiker.FinishGame();
            canvasResultShareRide.GetComponent<ResultScreen>().ShowResultAsync(resultGame, ListChallengeSuccess.Count != 0);
            coroutineUtilsCountTime?.Stop();
        }
    }

    
    private void OnChallengeStart(ChallengeStartData res)
    {
        Debug.Log("GET ONE CHALLENGE TO RESULT CONTROLLER");
        ListChallenge.Add(res);
    }

    /// <summary>
    /// On success, adds the started challenge with the same id; FirstOrDefault yields null when
    /// none was started.
    /// </summary>
    private void OnChallengeComplete(ChallengeCompleteData res)
    {
        if (res.isSuccess)
        {
            ListChallengeSuccess.Add(
                ListChallenge.FirstOrDefault(x => x.id == res.challengeId)
            );
            Debug.Log($"GET ONE CHALLENGE COMPLETE TO RESULT CONTROLLER, TOTAL: {ListChallengeSuccess.Count}");
        }
    }

    /// <summary>
    /// Builds the result from the local player, the user's best time and the share-ride course id,
    /// then follows the same path as a room finish event.
    /// </summary>
    public void TheLastPlayerClicksEndGameSR()
    {
	    var resultGame = new ResultGame();
	    resultGame.SetDataFromPlayer(SingletonMonoBehaviour<PlayerManager>.Instance.LocalBiker.controller.Player, (int)RuntimeData.user.info.best.time, RuntimeData.currentFocusShareRide.course.id);
	    ShowFinishGame(resultGame);
    }

    /// <summary>
    /// In ShareRide, a PLAYER_FINISH message records the sender once. It prefers the entry already
    /// in players, then the panel's player object, then the message payload itself. The result
    /// screen is then updated with the payload.
    /// </summary>
    private void OnReceiveMessage(MessageData messageData)
    {
	    if(RoomManager.mode == (int)GameMode.ShareRide){
		    if(messageData.type == "PLAYER_FINISH"){
			    Player player;
			    player = players.FirstOrDefault(x => x.sessionId == messageData.data.sessionId);
			    if(player == null){
				    var p = listPlayerPanel.playerItems
					    .FirstOrDefault(x => x.player.sessionId == messageData.data.sessionId);
				    if (p != null)
				    {
					    player = p.player;
				    }
				    else
				    {
					    player = messageData.data;
				    }
				    players.Add(player);
			    }
			    else if(!SingletonMonoBehaviour<PlayerManager>.Instance.LocalBiker.isFinish && players.All(x => x.sessionId != player.sessionId)){
				    players.Add(player);
			    }
			    UpdateEventResult(messageData.data);
		    }
	    }
    }

    /// <summary>
    /// ShareRide updates the share-ride result canvas; every other mode updates the normal one.
    /// </summary>
    public void UpdateEventResult(Player player)
    {
		if (RoomManager.mode == (int)GameMode.ShareRide){
			canvasResultShareRide.GetComponent<ResultScreen>().UpdateEventResult(player);
		}else{
			canvasResult.GetComponent<ResultScreen>().UpdateEventResult(player);
		}
    }
    
    private void UpdateRank(string rank_value, string sessionID)
    {
    }

    /// <summary>
    /// Example: rank 3 of 8 gives "3" and a smaller "/8" on the next line. It writes only while the
    /// rank text is active and only when the text has changed.
    /// </summary>
    public void UpdateRankView(int c_rank, int l_rank)
    {
        if (textCurrentRank.gameObject.activeInHierarchy)
        {
            var rankText = $"{c_rank}\n<size=30>/{l_rank}</size>";
            if (!textCurrentRank.text.Equals(rankText))
            {
                textCurrentRank.text = rankText;
            }
        }
    }

    public double GetVideoTime()
    {
        return processVideo.GetVideoTime();
    }

    public Transform ViewForPlayer => viewForPlayer.transform;

    private void BackMainPlayer()
    {
        SingletonMonoBehaviour<ListPlayerPanel>.Instance.BackLocalPlayer();
    }

    /// <summary>
    /// Acts only when the followed object's name equals playerName. It then drops that player from
    /// the panel and returns to the local player.
    /// </summary>
    public void RemoveListPlayerSpectator(string playerName, string playerID)
    {
        if (currentView == null)
        {
            return;
        }
        if (String.Compare(currentView.name, playerName) != 0)
        {
            return;
        }
        SingletonMonoBehaviour<ListPlayerPanel>.Instance.RemovePlayer(playerID);
        BackMainPlayer();
    }

    [HideInInspector]
    public GameObject currentView;

    /// <summary>
    /// Centres the minimap on the course's first geometry point, so GeometryList must hold at least
    /// one entry.
    /// </summary>
    private void minimapSetOrigin()
    {   
        var c = RuntimeData.courseInfo.GeometryList[0];
        Minimap.GetComponent<OnlineMaps>().SetPosition(c.Longitude, c.Latitude);
    }

    /// <summary>
    /// Local position of the followed player's first child before it was lowered. It is restored to
    /// both children 0 and 1 when the view moves on.
    /// </summary>
    Vector3 originViewPos;
    private PlayerController viewPlayer;

    public void SpectatorViewChange(string PlayerName = null, Player player = null)
    {
        // An empty name returns to the free spectator view. It restores the lowered children of the
        // viewed player, clears the selection and resets the video to time 0.
        if (String.IsNullOrEmpty(PlayerName))
        {
            Spectator.gameObject.SetActive(true);

            viewForPlayer.transform.SetParent(transform);
            viewForPlayer.transform.localPosition = Vector3.zero;
            viewForPlayer.transform.localEulerAngles = Vector3.zero;
            btnBackMainPlayer.gameObject.SetActive(false);

            if (currentView && currentView.transform.GetChild(0))
            {
                currentView.transform.GetChild(0).transform.localPosition = originViewPos;
                currentView.transform.GetChild(1).transform.localPosition = originViewPos;
            }

            currentView = null;
            OnSelectPlayer?.Invoke(true, null);
            processVideo.TakePlayer(null);
            processVideo.CheckVideoTime(0);

            minimapSetOrigin();
            
            return;
        }


        // Looks up the object "OtherPlayer_<name>". The previous target's children are restored
        // before the new target is stored.
        GameObject findPlayer = GameObject.Find("OtherPlayer_" + PlayerName);
        if (currentView != null)
        {
            currentView.transform.GetChild(0).transform.localPosition = originViewPos;
            currentView.transform.GetChild(1).transform.localPosition = originViewPos;
        }

        currentView = findPlayer;
        displayOtherModel();
        // The original position is saved before both children are lowered to y = -1 and the view
        // is attached at the player's origin.
        originViewPos = currentView.transform.GetChild(0).transform.localPosition;
        viewForPlayer.transform.SetParent(currentView.transform);
        viewForPlayer.transform.localPosition = Vector3.zero;
        viewForPlayer.transform.localEulerAngles = Vector3.zero;
        currentView.transform.GetChild(0).transform.localPosition = new Vector3(0, -1f, 0);
        currentView.transform.GetChild(1).transform.localPosition = new Vector3(0, -1f, 0);

        // When a name is given, player must be non-null; its fields are read without checks.
        OnSelectPlayer?.Invoke(player.isLocalPlayer, player.name);

        //change view
        PlayerController[] players = FindObjectsOfType<PlayerController>();

        // If several controllers share the session id, the last match is kept.
        foreach (var p in players)
        {
            if (String.Compare(p.getSessionId(), player.sessionId) == 0)
            {
                viewPlayer = p;
            }
        }
        // Resets the average speed for the player's road and jumps the video to the player's
        // videoTime, keeping the picture in step with that rider.
        CourseDataEncoder.Instance.ResetAverageSpeed(player.indexRoad);
        processVideo.TakePlayer(player);
        processVideo.CheckVideoTime(player.videoTime);

        // In Ghost mode the back button stays hidden.
        if(RoomManager.mode == (int)GameMode.Ghost)
        {
            btnBackMainPlayer.gameObject.SetActive(false);
            return;
        }
        btnBackMainPlayer.gameObject.SetActive(true);
        if (viewPlayer.IsFinishRoad())
        {
            btnBackMainPlayer.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Makes every bike model visible, undoing the distance filter of HidePlayerInSpectator.
    /// </summary>
    private void displayOtherModel()
    {
        var otherPlayers = FindObjectsOfType<BikePlayer>();
        foreach (var p in otherPlayers)
        {
            p.ShowModel(true);
        }
    }

    /// <summary>
    /// Attaches the camera view to the player's transform and syncs the video and timer to that
    /// player; the player's time is in milliseconds. The back button shows only when following
    /// someone else and a local player exists.
    /// </summary>
    public void AddViewForPlayer(Transform playerTranform, Player player)
    {
        viewForPlayer.transform.SetParent(playerTranform);
        viewForPlayer.transform.localPosition = Vector3.zero;
        viewForPlayer.transform.localEulerAngles = Vector3.zero;
        viewForPlayer.GetComponentInChildren<CameraRotation>().OnViewAddParent();
        CourseDataEncoder.Instance.ResetAverageSpeed(player.indexRoad);
        processVideo.CheckVideoTime(player.videoTime);

        OnSelectPlayer?.Invoke(player.isLocalPlayer, player.name);

        Debug.Log(player.time / 1000f);
        timeCount = (int)player.time / 1000;
        ShowTextCountTime(timeCount);

        btnBackMainPlayer.gameObject.SetActive(!player.isLocalPlayer && SingletonMonoBehaviour<ListPlayerPanel>.Instance.localPlayer != null);


        // Moves the main camera's light under this object; SetParent keeps its world pose, so it
        // no longer moves with the camera.
        Light mainLight = mainCamera.GetComponentInChildren<Light>();
        if (mainLight)
        {
            mainLight.transform.SetParent(transform);
        }
    }


    /// <summary>
    /// Sets a fixed camera pose under this object, switches the room to street view and shows the
    /// 360 image at path without awaiting it.
    /// </summary>
    public void SetObservationView(Vector3 position, Vector3 euler, string path)
    {
        viewForPlayer.transform.SetParent(transform);
        viewForPlayer.transform.localPosition = position;
        viewForPlayer.transform.localEulerAngles = euler;
        RoomManager.isStreetView = true;
        newStatsComponent.OnStreetView();
        listPlayerPanel.HideLikeButton();
        viewForPlayer.GetComponent<View360>().ShowImage360(path).Forget();
    }

    /// <summary>
    /// Requires customPlayer, which ShowPlayer sets. An invalid helmet entry falls back to id 1.
    /// The null materials leave the body and bike materials to SetupPlayer.
    /// </summary>
    public void UpdateAvatarGender()
    {
	    
        var master_helmet = configDataManager.GetMasterStoreHelmet( RuntimeData.user.info.garage.useHelmetId );
        var useId = master_helmet.IsValid ? master_helmet.Id :1;
        Material helmetMaterial = customPlayer.isModelMale() ? AssetModels.Instance.GetCharacterAvatarAsset(useId).HelmetMaterial
            : AssetModels.Instance.GetCharacterAvatarAsset(useId).HelmetMaterial;
        customPlayer.SetupPlayer(null, null, false, false);
        customPlayer.SetupPlayerWithHelmet(helmetMaterial);
    }

    /// <summary>
    /// Builds the showroom model from the user's garage avatar, bicycle and helmet ids; an invalid
    /// helmet entry falls back to id 1. The model is kept so GetShowroomModel and
    /// UpdateAvatarGender can use it.
    /// </summary>
    public void ShowPlayer()
    {
        Debug.Log("ShowPlayer");
        var playerModel = Instantiate(AssetModels.Instance.BlankPlayerModel, parentModel);
        var master_helmet = configDataManager.GetMasterStoreHelmet( RuntimeData.user.info.garage.useHelmetId );
        var avatarUseId = RuntimeData.user.info.garage.useAvatarId;
        var bicycleUseId = RuntimeData.user.info.garage.useBicycleId;
        var useId = master_helmet.IsValid ? master_helmet.Id : 1;
        Material avatarMaterial = AssetModels.Instance.GetCharacterAvatarAsset(avatarUseId).BodyMaterial;
        Material bikeMaterial = AssetModels.Instance.GetCharacterAvatarAsset(bicycleUseId).BikeMaterial;
        customPlayer = playerModel.GetComponent<CustomPlayer>();
        Material helmetMaterial = customPlayer.isModelMale() ? AssetModels.Instance.GetCharacterAvatarAsset(useId).HelmetMaterial
            : AssetModels.Instance.GetCharacterAvatarAsset(useId).HelmetMaterial;
        customPlayer.SetupPlayer(avatarMaterial, bikeMaterial, false, false);
        customPlayer.SetupPlayerWithHelmet(helmetMaterial);

        var master_color = RuntimeData.user.info.garage.bicycleFrameColor;
        // The literal values "string" and "a" are skipped before parsing, and commas become dots
        // so invariant-culture parsing accepts them.
        if (string.Compare(RuntimeData.user.info.garage.bicycleFrameColor, "string") !=0 &&
            string.Compare(RuntimeData.user.info.garage.bicycleFrameColor, "a") !=0 &&
            float.TryParse(master_color?.Replace(',', '.'), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var hue))
        {
	        // The value is read as a hue in 0..1 at full saturation and brightness; "0.5" (or "0,5")
	        // gives cyan (0, 1, 1). A non-numeric value is skipped.
	        Color c = Color.HSVToRGB(hue, 1, 1);
	        customPlayer.ChangeBikeColor(c);
        }

        playerModel.transform.localScale = Vector3.one * 0.6f;
        playerModel.transform.localPosition = new Vector3(-0.15f, 0.35f, 0.09f);
        playerModel.transform.eulerAngles = new Vector3(0, -45f, 0f);
        playerModel.transform.localScale = Vector3.one;

        // The showroom model uses oldAnimator, not the animator field.
        playerModel.GetComponentInChildren<Animator>().runtimeAnimatorController = oldAnimator;

        // Includes inactive children, so parts enabled later are already on layer 11.
        foreach (var item in playerModel.GetComponentsInChildren<Transform>(true))
        {
            item.gameObject.layer = 11;
        }
        ShowRoomModel = customPlayer;
    }

    public CustomPlayer GetShowroomModel()
    {
        return ShowRoomModel;
    }

    /// <summary>
    /// For user type 0, a Sync aimed at the local session tells every running syncable skill to
    /// resync, and any Sync returns there. A Use of a rival-side skill is applied only while the
    /// resolver reports no shield. Other user types react only to the selected player's messages:
    /// self-target skills play their effect, and rival-side actions play, activate or deactivate
    /// the cached skill.
    /// </summary>
    private void OnUseItem(string message)
    {
        
        var data = JsonUtility.FromJson<ItemSkillData>(message);
        if (RuntimeData.user.type == 0)
        {
            if (data.action == ItemAction.Sync)
            {
                if (ListPlayerPanel.Instance.localPlayer.player.sessionId == data.sessionId)
                {
                    foreach (var item in dicItemSkill.Values)
                    {
                        if (item is ItemSkill skill)
                            if (skill.IsRunning )
                                if (skill is IItemSyncable syncable)
                                    syncable.SyncItem();
                    }
                }

                return;
            }
	        var itemEntity = configDataManager.GetMasterItem(data.id);
	        var itemSkillEntity = configDataManager.GetMasterItemSkill(itemEntity.ItemSkillId);
            if (data.action == ItemAction.Use && itemSkillEntity.Target == MasterTargetType.RivalSide && !itemSkillResolver.IsShied)
            {
                // A new token source is created for each received use and handed to the skill.
                var cancellationTokenSource = new CancellationTokenSource();
            
                // Creates the skill for this item type on first receipt and reuses it after that.
                dicItemSkill.TryGetValue(itemEntity.ItemType, out var itemSkill);
                if (itemSkill == null)
                {
                    var create = new ItemSkillCreator();
                    itemSkill = create.CreateItemSkill(itemEntity.ItemType);
                    dicItemSkill[itemEntity.ItemType] = itemSkill;
                }
                itemSkill.Load(itemEntity, itemSkillEntity);
                itemSkill.Recevie(itemSkillResolver, data, OnUpdateTimeCount, null, cancellationTokenSource);
            }
        }
        else
        {
            if (data.sessionId == ListPlayerPanel.Instance.CurrentPlayerSelected?.player.sessionId)
            {
	            var itemEntity = configDataManager.GetMasterItem(data.id);
	            var itemSkillEntity = configDataManager.GetMasterItemSkill(itemEntity.ItemSkillId);
                if (itemSkillEntity.Target == MasterTargetType.PlayerSelf)
                {
                    itemSkillResolver.PlayEffect(itemSkillEntity.EffectPath).Forget();
                    return;
                }
                if (itemSkillEntity.Target == MasterTargetType.RivalSide)
                {
	                dicItemSkill.TryGetValue(itemEntity.ItemType, out var itemSkill);
	                if (itemSkill == null)
	                {
		                var create = new ItemSkillCreator();
		                itemSkill = create.CreateItemSkill(itemEntity.ItemType);
		                dicItemSkill[itemEntity.ItemType] = itemSkill;
	                }
                    switch (data.action)
                    {
                        // Use changes nothing on this side; the effect appears on Hit.
                        case ItemAction.Use:
                            break;
                        case ItemAction.Hit:
	                        itemSkillResolver.PlayEffect(itemSkillEntity.EffectPath).Forget();
                            if (itemSkill is IItemSyncable activeSyncable)
                            {
	                            activeSyncable.Active();   
                            }
                            break;
                        case ItemAction.Active:
                            if (itemSkill is IItemSyncable itemSyncable)
                            {
	                            itemSyncable.Active();
                            }
                            break;
                        case ItemAction.Finish:
                            if (itemSkill is IItemSyncable deactiveSyncable)
                            {
	                            deactiveSyncable.Deactive();
                            }
                            break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Only for user type 1: it deactivates and drops every cached skill, then sends a Sync "item"
    /// message for the player. The receiving type-0 client resyncs its running skills when the
    /// sessionId is its own.
    /// </summary>
    public void SyncItem(Player player)
    {
        if (RuntimeData.user.type == 1)
        {
            foreach (var item in dicItemSkill.Values)
            {
                if (item is ItemSkill skill)
                {
                    if (skill is IItemSyncable itemSyncable)
                        itemSyncable.Deactive();
                }
            }
            dicItemSkill.Clear();
            
            var data = new ItemSkillData()
            {
                userId = (int)player.userId,
                rank = player.rank,
                sessionId = player.sessionId,
                action = ItemAction.Sync
            };
            RoomManager.Instance.GameRoom.Send("item", JsonUtility.ToJson(data),
                () => Debug.Log("Send sync item sucess"), Debug.LogError);
        }
    }

    private void OnUpdateTimeCount(int count)
    {
    }
    
    /// <summary>
    /// Resets the shared static stats, removes every handler added in OnEnable and Start, and
    /// disposes the voice room if one exists.
    /// </summary>
    private void OnDestroy()
    {
        playerStats = new PlayerStats();
        CourseDataEncoder.OnCreateDataVideoSuccess -= OnReady;
        if(processVideo != null){
            processVideo.OnLoadVideoSuccess -= OnVideoLoaded;
        }
        if (RoomManager.Instance && RoomManager.Instance.GameRoom != null)
        {
            RoomManager.Instance.GameRoom.OnStartRacing -= OnStartRacing;
            RoomManager.Instance.GameRoom.OnRankingChange -= UpdateRank;
            RoomManager.Instance.GameRoom.OnPublisherFinishGame -= ShowFinishGame;
            RoomManager.Instance.GameRoom.onChatReceived -= showLiveChat;
            RoomManager.Instance.GameRoom.onCutInReceived -= showCutIn;
            RoomManager.Instance.GameRoom.OnPublisherUseItem -= OnUseItem;
            RoomManager.Instance.GameRoom.OnWaitingTime -= OnWaitingTime;
            RoomManager.Instance.GameRoom.onMessageReceived -= OnReceiveMessage;
            RoomManager.Instance.GameRoom.OnChalengeStart -= OnChallengeStart;
            RoomManager.Instance.GameRoom.OnChallengeComplete -= OnChallengeComplete;
        }
        
        if (RoomManager.Instance && RoomManager.Instance.VoiceRoom != null)
        {
            RoomManager.Instance.VoiceRoom.Dispose();
        }
    }
    
    /// <summary>
    /// The item picker opens only when IsUseItem allows it.
    /// </summary>
    public void OpenSelectItemView()
    {
        if (IsUseItem)
        {
            chooseItemScreen.gameObject.SetActive(true);
        }
    }
    
    /// <summary>
    /// Uses the like controller found in Awake.
    /// </summary>
    public void PlayLikeAnimation(LikeData likeData)
    {
        _likeController.Play(likeData);
    }
}
