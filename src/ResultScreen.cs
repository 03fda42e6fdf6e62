/*
 * Builds the post-ride results screen. It spawns the rider's dressed model, fills in time,
 * distance, calorie and today/weekly/monthly totals, lists the riders as ranked slots, and shares
 * a screenshot through an in-app web view. Start wires the buttons and caches the web view parts,
 * so it must run before any share or close handler fires. ShowResultAsync and ShowResult are the
 * two entry points. ShowResultAsync hands off to ShowEvent, which builds one PlayerResultSlot per
 * listed rider and starts a rank-icon fetch for each. UpdateEventResult adds single riders
 * afterwards, and it shares the createdResult list with ShowEvent so that no session gets two
 * slots.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using JetBrains.Annotations;
using jp.co.galvivio.Application.RoomManagement;
using Newtonsoft.Json;
using UniRx.Async;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Vuplex.WebView;
using Zenject;
using Debug = UnityEngine.Debug;

/// <summary>
/// A single scene instance reached through SingletonMonoBehaviour. Almost every field is wired in
/// the inspector, and the two [Inject] fields are filled by Zenject.
/// </summary>
public class ResultScreen : SingletonMonoBehaviour<ResultScreen>
{
    /// <summary>
    /// The span handed to graphDistance.CreateChart in ShowFreeRide. The same chart then receives
    /// the ride's mileages, which this class treats as metres elsewhere (dividing by 1000 for km),
    /// so this value works out to 11 km.
    /// </summary>
    private const int MAX_DISTANCE = 11000;
    /// <summary>
    /// Hidden in Start and shown again in BackToTitle while the home scene loads. Both places check
    /// it for null, so it may be left unassigned.
    /// </summary>
    public GameObject objLoading;

    [SerializeField]
    private RuntimeAnimatorController animator;
    [SerializeField]
    private Transform parentModel;
    [SerializeField]
    private Text txtresultHeader;
    [SerializeField]
    private Button btnBack;
    [SerializeField]
    private Button btnClosePopup;
    [SerializeField]
    private GameObject rightPanelQuickLeave;
    [SerializeField]
    private GameObject stats;
    [SerializeField]
    private GameObject popupPanel;
    [SerializeField]
    private Text BestRecord;

    [Space]
    [Header("FreeRide")]
    [SerializeField]
    private Text RangerTime;
    [SerializeField]
    private Text TimeFinish;

    [Space]
    [SerializeField]
    private Text TimeCurrent;
    [SerializeField]
    private Text TimeGhost;
    [SerializeField]
    private Text Bonus;
    [SerializeField]
    private Text NameCourse;
    [SerializeField]
    private int CourseNameLimit;
    [Header("Freeride")]
    [SerializeField]
    private GameObject rightPanel;
    [SerializeField]
    private StaticGraph staticGraph;
    [SerializeField]
    private Text txtTime;
    [SerializeField]
    private Text txtBestTime;
    [SerializeField]
    private Text txtDistance;
    [SerializeField]
    private Text txtCalories;
    [SerializeField]
    private GameObject[] resultTransform;
    [SerializeField]
    private GameObject[] resultTransformTR;
    [SerializeField]
    private GameObject Background;
    [SerializeField]
    private Transform staticGraphsContainer;
    [SerializeField]
    private GraphDistance graphDistance;

    [SerializeField]
    private GameObject upRankPopup;
    [SerializeField]
    private Text txtNewRank;

    [Header("Event")]
    [SerializeField]
    private GameObject rightPanelEvent;
    [SerializeField]
    private Text txtEventRank;
    [SerializeField]
    private Text txtEventDetail;
    [SerializeField]
    private GameObject playerResultSlot;
    [SerializeField, HideInInspector]
    private ListPlayerPanel listPlayerPanel;
    [SerializeField]
    private Button FBShare;
    [SerializeField]
    private Button TwitterShare;
    [SerializeField]
    private GameObject WebviewObj;
    [SerializeField]
    private RawImage WebRenderer;
    [SerializeField]
    private GameObject WebLoadImage;
    [SerializeField]
    private GameObject WebBG;

    [Header("Total")]
    [SerializeField]
    private Text totalKcal;
    [SerializeField]
    private Text totalTime;
    [SerializeField]
    private Text totalMileages;

    [Header("Monthly")]
    [SerializeField]
    private Text monthlyKcal;
    [SerializeField]
    private Text monthlyTime;
    [SerializeField]
    private Text monthlyMileages;

    [Header("Weekly")]
    [SerializeField]
    private Text weeklyKcal;
    [SerializeField]
    private Text weeklyTime;
    [SerializeField]
    private Text weeklyMileages;

    [NotNull, SerializeField]
    private GameObject objNotice1;

    [Header("Challenge")]
    [SerializeField]
    private UIScrollBase scrollReward;
    [SerializeField]
    private GameObject iconPointReward;

    /// <summary>
    /// Resolves the garage ids into store entries in ShowPlayer.
    /// </summary>
    [Inject]
    readonly ConfigDataManager m_configDataManager;
    /// <summary>
    /// The CustomPlayer on the model most recently spawned by ShowPlayer.
    /// </summary>
    private CustomPlayer customPlayer;

    [SerializeField]
    protected UIScrollBase scrollPlayer;
    /// <summary>
    /// Filled by GetPlayersList, with one nickname and icon entry per share-ride player.
    /// </summary>
    protected List<UserInfo> m_PlayerList = new List<UserInfo>();
    /// <summary>
    /// Feed for scrollPlayer in GetGhostList: the user's best results first, then the pro ghosts.
    /// </summary>
    protected List<ItemDataBase> m_bestResultList = new List<ItemDataBase>();
    /// <summary>
    /// Up to three further user results that come after those shown in m_bestResultList.
    /// </summary>
    protected List<GhostInfo> m_npcList = new List<GhostInfo>();

    /// <summary>
    /// Set by both result entry points. UpdateEventResult ignores every call until it is true, and
    /// nothing shown here sets it back to false.
    /// </summary>
    private bool _isFinish = false;

    [SerializeField]
    private GameObject containerDLTC;

    /// <summary>
    /// Copied from result.ranking in ShowEvent.
    /// </summary>
    private int myRank;
    private string ScreenshotPath;
    /// <summary>
    /// Taken from GameController in ShowResult after the model delay; when it is null, the best
    /// record shows zero.
    /// </summary>
    private ResultGame bestResult;

    /// <summary>
    /// Maps a rank id to its sprite in GetPlayerRank.
    /// </summary>
    [Inject]
    readonly UserRankLevelResolver userRankLevelResolver;
    [SerializeField]
    private Menu gameMenu;

    /// <summary>
    /// Session ids that already have a slot in the event panel. ShowEvent and UpdateEventResult
    /// both check and append to it, so each session is drawn once per screen.
    /// </summary>
    private List<string> createdResult = new List<string>();

    /// <summary>
    /// Header text chosen from RoomManager.mode: mode 4 and mode 6 each have a fixed title, and
    /// every other mode gives an empty string.
    /// </summary>
    string Title
    {
        get
        {
            switch (RoomManager.mode)
            {
                case 4:
                    return "ソロライド";
                
                case 6:
                    return "レコード";
                    
                default:
                    return string.Empty;
            }
            
        }
    }

    // Start is called before the first frame update
    void Start()
    {

       
        if (objLoading != null)
        {
            objLoading.SetActive(false);
        }

        // The web view is hidden up front. Both lookups pass includeInactive true so they still
        // find components under the now-inactive object.
        WebviewObj.SetActive(false);
        canvasWebViewPrefab = WebviewObj.GetComponentInChildren<CanvasWebViewPrefab>(true);
        // The first Button found under the web view object is taken as its close button and wired
        // to CloseWebView.
        btnCloseWebView=WebviewObj.GetComponentInChildren<Button>(true).gameObject;
        btnCloseWebView.GetComponent<Button>().onClick.AddListener(CloseWebView);

        btnBack.onClick.AddListener(BackToTitle);

        // The popup close button is optional, so it is tested with Unity's null check before a
        // listener is added.
        if (btnClosePopup)
        {
            btnClosePopup.onClick.AddListener(ClosePopup);
        }

        FBShare.onClick.AddListener(ShareToFB);
        TwitterShare.onClick.AddListener(ShareToTwitter);

        // The parent objects of the two time labels are cached so that each whole row, not just
        // the label text, can be toggled.
        timeCurrent = TimeCurrent.transform.parent.gameObject;
        timeGhost = TimeGhost.transform.parent.gameObject;
    }

    /// <summary>
    /// Spawns a fresh copy of the blank player model under parentModel on every call and dresses it
    /// from the user's garage; the shown code removes no earlier copy. It returns true whenever it
    /// completes.
    /// </summary>
    public bool ShowPlayer()
    {

        var cloneObj = Instantiate(AssetModels.Instance.BlankPlayerModel, parentModel);
        cloneObj.layer = 12;
        var pk_avatar    = m_configDataManager.GetMasterStoreShirt(RuntimeData.user.info.garage.useAvatarId);
        var pk_bicycle   = m_configDataManager.GetMasterBicycleStore(RuntimeData.user.info.garage.useBicycleId);
        var pk_helmet    = m_configDataManager.GetMasterStoreHelmet(RuntimeData.user.info.garage.useHelmetId);
        // A store entry that is not valid falls back to id 1. For example, an avatar id with no
        // valid shirt entry loads the asset for id 1.
        var avatar       = pk_avatar.IsValid ? pk_avatar.Id : 1;
        var bicycle      = pk_bicycle.IsValid ? pk_bicycle.Id : 1;
        var helmet       = pk_helmet.IsValid ? pk_helmet.Id : 1;
        Debug.LogError("useAvatarId"+avatar);
        Debug.LogError("useBicycleId"+bicycle);
        Debug.LogError("useHelmetId"+helmet);

        // Both lookups go through GetCharacterAvatarAsset. The body material comes from the avatar
        // id's entry and the bike material from the bicycle id's entry.
        var useAvatar    = AssetModels.Instance.GetCharacterAvatarAsset(avatar);
        var useBicycle   = AssetModels.Instance.GetCharacterAvatarAsset(bicycle);

        var avatarMat    = useAvatar.BodyMaterial;
        var bicycleMat   = useBicycle.BikeMaterial;
        customPlayer     = cloneObj.GetComponent<CustomPlayer>();
        customPlayer.SetupPlayer(avatarMat, bicycleMat);
        var helmetMat    = customPlayer.isModelMale() ? AssetModels.Instance.GetCharacterAvatarAsset(helmet).HelmetMaterial : AssetModels.Instance.GetCharacterAvatarAsset(helmet).HelmetMaterial;
        // The helmet material is applied after SetupPlayer, and the model is then set fully opaque
        // with alpha 1.
        customPlayer.SetupPlayerWithHelmet(helmetMat);
        customPlayer.SetAlpha(CustomPlayer.RendererMode.Normal, 1);
        string pp = RuntimeData.user.info.garage.bicycleFrameColor;
        // The frame colour string is parsed as a hue, and HSVToRGB expects hue in 0–1. The two
        // sentinel strings skip the tint, and so does any other non-numeric text. A point or a
        // comma is the decimal mark.
        if (string.Compare(RuntimeData.user.info.garage.bicycleFrameColor, "string") != 0 && string.Compare(RuntimeData.user.info.garage.bicycleFrameColor, "a") != 0
            && float.TryParse(pp?.Replace(',', '.'), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var hue))
        {
         // A stored "0.5" parses to hue 0.5, and with saturation and value at 1 that becomes cyan,
         // RGB (0, 1, 1), applied to the bike frame.
         Color color =   Color.HSVToRGB( hue, 1, 1);
         customPlayer.ChangeBikeColor(color);
        }
        // Fixed scale, position and a -45 degree yaw that place the model in the result view.
        cloneObj.transform.localScale = Vector3.one * 0.6f;
        cloneObj.transform.localPosition = new Vector3(-0.09243247f, 0.575f, -0.02894764f);
        cloneObj.transform.eulerAngles = new Vector3(0, -45, 0);
        // Replaces the model's animator controller with the serialized one.
        cloneObj.GetComponentInChildren<Animator>().runtimeAnimatorController = animator;
        // Setting the layer on the root does not change its children in Unity, so this loop moves
        // every descendant onto layer 12 as well.
        Transform[] cloneObjChildren = cloneObj.GetComponentsInChildren<Transform>();

        foreach (Transform child in cloneObjChildren)
        {
            child.gameObject.layer = 12;
        }

        return true;
    }


    /// <summary>
    /// Both are found in Start and used by the web view open and close methods.
    /// </summary>
    CanvasWebViewPrefab canvasWebViewPrefab;
    GameObject btnCloseWebView;

    /// <summary>
    /// Hides the close button and the backdrop and turns off the renderer, but leaves the loaded
    /// page in place; OpenURL turns the renderer back on.
    /// </summary>
    public void CloseWebView()
    {
        btnCloseWebView.SetActive(false);
        WebBG.SetActive(false);
        WebRenderer.enabled = false;
    }

    private void ClosePopup()
    {
        popupPanel.SetActive(false);
    }

    /// <summary>
    /// Started from ShowEvent when a new best time is set. The null check after the five-second
    /// wait uses Unity's overloaded null test, which also covers a destroyed object.
    /// </summary>
    IEnumerator TurnOffPopupAfterDelay()
    {
        yield return new WaitForSeconds(5f);

        if (popupPanel != null)
        {
            popupPanel.SetActive(false);
        }
    }

    /// <summary>
    /// Called by OpenURL only after the page has finished loading.
    /// </summary>
    void OpenWebView()
    {
        btnCloseWebView.SetActive(true);
        WebBG.SetActive(true);
    }

    /// <summary>
    /// The share link is built in SocialUpload as one of these prefixes, then cloudImagePath, then
    /// the image name without its ".png".
    /// </summary>
    private const string FBShareURL = "https://www.facebook.com/sharer.php?u=";
    private const string TWShareURL = "https://twitter.com/intent/tweet?url=";
    private const string cloudImagePath = "https://share.example/api/share/";

    /// <summary>
    /// Both share buttons start the same screenshot coroutine; the flag only picks which share
    /// prefix SocialUpload uses.
    /// </summary>
    public void ShareToFB()
    {
        StartCoroutine(ScreenShot(true));
    }

    public void ShareToTwitter()
    {
        StartCoroutine(ScreenShot(false));
    }

    /// <summary>
    /// Turns on the renderer and the loading image first. It waits for the prefab to initialise,
    /// because WebView cannot be used before that. It then waits for the page load to finish before
    /// showing the close button and removing the loading image.
    /// </summary>
    protected virtual async UniTask OpenURL(string url)
    {
        WebRenderer.enabled = true;

        WebLoadImage.SetActive(true);
        await canvasWebViewPrefab.WaitUntilInitialized();
        canvasWebViewPrefab.WebView.LoadUrl(url);
        await canvasWebViewPrefab.WebView.WaitForNextPageLoadToFinish();
        OpenWebView();
        WebLoadImage.SetActive(false);
    }

    /// <summary>
    /// Requires both Twitter tokens on the current user. If either one is null or empty, it logs a
    /// warning and returns false before making any request.
    /// </summary>
    public static async UniTask<bool> ShareImage(string filePath, string caption = "")
    {
        if (string.IsNullOrEmpty(RuntimeData.user.TwitterAccessToken) || string.IsNullOrEmpty(RuntimeData.user.TwitterRefreshToken))
        {
            Debug.LogWarning("Twitter account haven't logged yet!");
            return false;
        }
        UnityWebRequest www = new UnityWebRequest();
        // An exception from the request is caught, logged, and returned as false rather than
        // thrown to the caller.
        try
        {
            www = UnityWebRequest.Get(filePath);
            await www.SendWebRequest();
        }
        catch (Exception e)
        {
            Debug.LogError("False to load image: " + e.Message);
            return false;
        }
        return false;
    

    }


  
    /// <summary>
    /// Waiting for the end of the frame lets the finished UI be rendered before capture. The file
    /// name is the local time as twelve digits (MMddyyHHmmss) followed by the user id and ".png".
    /// </summary>
    IEnumerator ScreenShot(bool isFBShare)
    {
        yield return new WaitForEndOfFrame();

        string currentTime = DateTime.Now.ToString("MMddyyHHmmss");

        currentTime += RuntimeData.user.info.userId;

        string imagePath = currentTime + ".png";

        // CreateDirectory does nothing if the folder already exists and returns its info either
        // way.
        DirectoryInfo screenshotDir = Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "Screenshots"));
        // The second argument is an absolute path, so Path.Combine drops persistentDataPath. The
        // result is the Screenshots folder's full path joined with the image name.
        string fullPath = Path.Combine(Application.persistentDataPath, screenshotDir.FullName, imagePath);

        Debug.Log(fullPath + " Taked!");

        // CaptureScreenshot writes the file later rather than during the call, so the file is read
        // only after the fixed one-second wait below. If the file is not there yet, ReadAllBytes
        // throws.
        ScreenCapture.CaptureScreenshot(fullPath);

        yield return new WaitForSeconds(1);

        var imageData = File.ReadAllBytes(fullPath);

        // The upload runs without being awaited. currentTime, without the extension, becomes the
        // image name used in the share link.
        SocialUpload(isFBShare, imageData, imagePath, currentTime).Forget();
    }

    /// <summary>
    /// Both branches upload the same bytes and differ only in the prefix placed before the image
    /// link. A failed upload shows an error popup instead of opening the web view.
    /// </summary>
    protected virtual async UniTask SocialUpload(bool isFBShare, byte[] imageData, string fileName, string imageName)
    {
        if(isFBShare)
        {
            if (await Networking.Api.Auth.FacebookUpload(imageData, fileName))
            {
                var url = FBShareURL + cloudImagePath + imageName;
                OpenURL(url).Forget();
            }
            else
            {
                UIPopupManager.CreatePopup<UIPopupBase>("リザルト画面をシェアできません。").SetTitle("シェアに失敗");
            }
        }
        else
        {
            if (await Networking.Api.Auth.FacebookUpload(imageData, fileName))
            {
                var url = TWShareURL + cloudImagePath + imageName;
                OpenURL(url).Forget();
            }
            else
            {
                UIPopupManager.CreatePopup<UIPopupBase>("リザルト画面をシェアできません。").SetTitle("シェアに失敗");
            }
        }
        
    }

    #region RESULT

    /// <summary>
    /// Sets _isFinish first, so UpdateEventResult calls are accepted from here on. It spawns the
    /// model, waits 1930 ms, stops the bike connection, and fades in this object and Background
    /// together. GetBestCourse is awaited before ShowEvent because ShowEvent reads
    /// GameController.bestResult for the best record.
    /// </summary>
    public async UniTask ShowResultAsync(ResultGame resultGame, bool isGotChallenge = false)
    {
        _isFinish = true;

        ShowPlayer();
        await Task.Delay(1930);
        Debug.Log("is showing result");
        SingletonMonoBehaviour<BLEManager>.Instance.StopInBikeDoor();
        // A CanvasGroup is added if missing so the fade has an alpha to drive. Alpha is set to 0
        // before SetActive so nothing flashes at full opacity before the fade starts.
        var canvasGroup = gameObject.GetComponent<CanvasGroup>();
        if (canvasGroup == null)
        {
            canvasGroup = gameObject.AddComponent<CanvasGroup>();
        }
        canvasGroup.alpha = 0;
        gameObject.SetActive(true);
        var canvasGroupBackground = Background.GetComponent<CanvasGroup>();
        if (canvasGroupBackground == null)
        {
            canvasGroupBackground = Background.AddComponent<CanvasGroup>();
        }
        canvasGroupBackground.alpha = 0;
        Background.SetActive(true);
        // The fade callback hides the game's loading view once the fade-in completes.
        base.StartCoroutine(FadeController.Instance.ScreenFadeIn(
            new GameObject[] { this.gameObject, Background},
            0, () =>
            {
                SingletonMonoBehaviour<GameController>.Instance.HideLoading();
                Debug.Log("SHOW FINISH");
            }));
        SoundManager.Instance.PlayBackgroundMusic(3); // hien thi ket qua
        
        await SingletonMonoBehaviour<GameController>.Instance.GetBestCourse();

        var mode = RoomManager.mode;
        // Modes 1, 2, 3, 4 and 6 all lead to ShowEvent, and any other mode shows no event panel.
        if (mode == 1 || mode == 4)
        {
            ShowEvent(resultGame, isGotChallenge);
        }
        else if (mode == 2 || mode == 3 || mode == 6)
        {
            ShowEvent(resultGame, isGotChallenge);
        }

        // gameMenu is optional; when present, its isDone flag is reset after the results are
        // built.
        if (gameMenu)
        {
            gameMenu.isDone = false;
        }
    }

    #endregion


    /// <summary>
    /// Cached in Start as the parent rows of TimeCurrent and TimeGhost.
    /// </summary>
    GameObject timeCurrent;
    GameObject timeGhost;

    

    [SerializeField]
    private VideoTimeService vTS;
    [SerializeField]
    private FamousPlaceViewModel famousPlace;
    ProcessVideo video;

    /// <summary>
    /// A second entry point. It stops the local biker and sets speed to 0 before the 2250 ms model
    /// delay, then fills the panel from the local player object rather than from a ResultGame.
    /// </summary>
    public async UniTask ShowResult()
    {
        SingletonMonoBehaviour<PlayerManager>.Instance.LocalBiker.FinishGame();
        SingletonMonoBehaviour<GameController>.Instance.SetPlayerSpeed(0);
        ShowPlayer();

        await Task.Delay(2250);

        bestResult = SingletonMonoBehaviour<GameController>.Instance.bestResult;
        _isFinish = true;
        NameCourse.text = RuntimeData.courseInfo.Name;
        if (RoomManager.mode == jp.co.galvivio.Application.RoomManagement.Constants.RECORD)
        {
            NameCourse.text = RuntimeData.currentFocusShareRide.title;
            NameCourse.text = NameCourse.text;
        }
        containerDLTC.SetActive(false);


        // The user's stored today totals. Each total line below adds this ride's local player
        // figures to them.
        float TimeToday = RuntimeData.user.info.total.today.time;
        float CalToday = RuntimeData.user.info.total.today.calories;
        float MilesToday = RuntimeData.user.info.total.today.mileages;

        Debug.LogError("ShowResult");
        SingletonMonoBehaviour<BLEManager>.Instance.StopInBikeDoor();
        Background.SetActive(true);
        SoundManager.Instance.PlayBackgroundMusic(3); // hien thi ket qua
        var localPlayer = SingletonMonoBehaviour<PlayerManager>.Instance.LocalBiker.controller.Player;

        float distanceFloat = localPlayer.distance;

        // bestResult.time is in milliseconds and is divided by 1000 before formatting. A null best
        // shows zero.
        if (bestResult != null)
        {
            BestRecord.text = "ベストレコード： " + MyUtils.ConvertSecoundToTime((int)bestResult.time / 1000);
            Debug.Log("ベストレコード： " + MyUtils.ConvertSecoundToTime((int)bestResult.time / 1000));
        }
        else
        {
            BestRecord.text = "ベストレコード： " + MyUtils.ConvertSecoundToTime(0);
            Debug.Log("ベストレコード： " + MyUtils.ConvertSecoundToTime(0));
        }

        ComboInforRace result = RuntimeData.user.info.total;
        txtCalories.text = string.Format("{0}", localPlayer.calories.ToString("N1")) + " <size=50>kcal</size>";
        // Under 1000 m the distance is shown in metres, otherwise in km with two decimals. For
        // example, 1234.5 becomes 1.2345 km and displays as "1.23 km". A value of 0 or less shows
        // "0.0 m".
        if (distanceFloat < 1000)
        {
            txtDistance.text = distanceFloat > 0 ? string.Format("{0:N2} <size=50>m</size>", distanceFloat) : "0.0" + " m";
        }
        else
        {
            txtDistance.text = string.Format("{0:N2} <size=50>km</size>", distanceFloat / 1000f);
        }


        if (txtTime)
        {
            txtTime.text = MyUtils.ConvertSecoundToTime((int)localPlayer.time / 1000);
            Debug.Log("-----------------BACK");
        }

        #region CAL

        totalKcal.text = string.Format("{0}", (CalToday + localPlayer.calories).ToString("N1")) + " <size=50>kcal</size>";
        // FloatToStringTime expects minutes. For example, 5,400,000 ms becomes 5400 s, then 90
        // minutes, then "01:30".
        totalTime.text = FloatToStringTime(((TimeToday + localPlayer.time) / 1000) / 60);         // ms => minute

        // A combined distance under 100 m shows as "0.0 km". Otherwise it is shown in km to one
        // decimal, so 2500 m gives "2.5 km".
        totalMileages.text = ((MilesToday + localPlayer.distance) < 100) ? ("0.0" + " km") :
            (string.Format("{0}", ((MilesToday + localPlayer.distance) / 1000).ToString("N1")) + " <size=50>km</size>");


        // Monthly and weekly figures here also add this ride to the stored totals.
        monthlyKcal.text = string.Format("{0}", (result.monthly.calories + localPlayer.calories).ToString("N1")) + " <size=50>kcal</size>";
        monthlyTime.text = FloatToStringTime((result.monthly.time + localPlayer.time) / 1000 / 60);        // ms => minute

        monthlyMileages.text = ((result.monthly.mileages + localPlayer.distance) < 100) ? ("0.0" + " km") :
            (string.Format("{0}", ((result.monthly.mileages + localPlayer.distance)/1000).ToString("N1")) + " <size=50>km</size>");


        weeklyKcal.text = string.Format("{0}", (result.weekly.calories + localPlayer.calories).ToString("N1")) + " <size=50>kcal</size>";
        weeklyTime.text = FloatToStringTime((result.weekly.time + localPlayer.time) / 1000 / 60);       // ms => minute

        weeklyMileages.text = ((result.weekly.mileages + localPlayer.distance) < 100) ? ("0.0" + " km") :
            (string.Format("{0}", ((result.weekly.mileages + localPlayer.distance)/1000).ToString("N1")) + " km");
        #endregion

        // The method completes only after the fade-in finishes.
        await FadeController.Instance.ScreenFadeIn(gameObject, 0f, null, true);
    }

    /// <summary>
    /// The header is set only after the course request completes, and it comes from Title, which
    /// depends on the room mode. If the request throws, the header is left unchanged.
    /// </summary>
    protected virtual async UniTask GetCourseInfo(int id)
    {
        await Networking.Api.Courses.GetCourseFromId(id);
        txtresultHeader.text = Title;
    }

    /// <summary>
    /// The input is minutes and the output is hours:minutes, zero-padded to two digits, with the
    /// fractional minute dropped. For example, 90.7 gives "01:30", and 6000 gives "100:00" because
    /// the hour field widens past 99.
    /// </summary>
    public string FloatToStringTime(float min)
    {

        int hour = (int)min / 60;
        int second = (int)min - 60 * hour;

        return string.Format("{0:00}:{1:00}", hour, second);

    }


   /// <summary>
   /// The input is seconds and the output is HH:MM:SS. For example, 3725 gives 1 hour, 125 % 60
   /// leaves 2 minutes, and 5 seconds, so "01:02:05".
   /// </summary>
   public string FloatToStringSecondTime(float min)
   {

       int hour = (int)(min / 3600);
       int minute = (int)(min % 3600 / 60);
       int second = (int)(min % 60);

        return string.Format("{0:00}:{1:00}:{2:00}", hour, minute, second);

    }

    #region Freeride
    /// <summary>
    /// Requires resultGame.bestTime to have a value, since .Value on an empty nullable throws. Time
    /// values are in milliseconds and mileages in metres.
    /// </summary>
    private void ShowFreeRide(ResultGame resultGame)
    {
        SingletonMonoBehaviour<PlayerManager>.Instance.IsGhostRacingMode = false;
        txtresultHeader.text = Title;

        var localPlayer = resultGame;
        BestRecord.text = "ベストレコード： " + MyUtils.ConvertSecoundToTime((int)localPlayer.bestTime.Value / 1000);
        txtBestTime.text = MyUtils.ConvertSecoundToTime((int)localPlayer.bestTime.Value / 1000);
        txtTime.text = MyUtils.ConvertSecoundToTime((int)localPlayer.time / 1000);
        // Replacing the comma makes the decimal mark a point, even where the current culture would
        // print a comma.
        txtCalories.text = localPlayer.calories.ToString().Replace(',', '.');
        // Metres are shown as km to three decimals, so 12345 gives "12.345 km".
        txtDistance.text = string.Format("{0:0.000}", localPlayer.mileages / 1000f).Replace(',', '.') + " km";

        // The chart is created at full span and its reward items are placed before the
        // current-distance marker is set.
        graphDistance.CreateChart(MAX_DISTANCE);
        graphDistance.CreateRewardItem();
        graphDistance.SetCurrentDistance((int)localPlayer.mileages);

        var graphTransform = graphDistance.GetComponent<RectTransform>();
        graphTransform.anchorMin = new Vector2(0f, 0f);
        graphTransform.anchorMax = new Vector2(1f, 1f);
        graphTransform.SetLeft(30);
        graphTransform.SetRight(30);
        graphTransform.SetTop(0);
        graphTransform.SetBottom(5);

        // The speed graph is added only when there are speed samples. The average is km divided by
        // hours, so 10000 m over 1,800,000 ms gives 10 / 0.5 = 20 km/h.
        if (localPlayer.speed.Length != 0)
        {
            var graphSpeed = Instantiate(staticGraph.gameObject, staticGraphsContainer).GetComponent<StaticGraph>();
            var averageSpeed = localPlayer.mileages / 1000f / (localPlayer.time / 1000f / 60 / 60);
            Debug.Log(averageSpeed);
            graphSpeed.CreateGraph("Speed (km/h)", localPlayer.speed, averageSpeed);
            var staticTransform = staticGraphsContainer.GetComponent<RectTransform>();
            staticTransform.anchorMin = new Vector2(0f, 0f);
            staticTransform.anchorMax = new Vector2(1f, 1f);
            staticTransform.SetLeft(30);
            staticTransform.SetRight(30);
            staticTransform.SetTop(0);
            staticTransform.SetBottom(5);
        }
        bool isAcutalPow = localPlayer.power.Length != 0;

        bool isAcutalHeartRate = localPlayer.heartRate.Length != 0;

        bool isAcutalCadence = localPlayer.cadence.Length != 0;

        bool isAcutalLacticAcid = localPlayer.lacticAcid.Length != 0;
    }
    #endregion

    /// <summary>
    /// Clears GameController.newListPlayer before any slot is added, so the list holds only slots
    /// created from here on.
    /// </summary>
    private void ShowEvent(ResultGame result , bool isGotChallenge = false)
    {
        SingletonMonoBehaviour<GameController>.Instance.newListPlayer.Clear();
        SingletonMonoBehaviour<PlayerManager>.Instance.IsGhostRacingMode = false;
        var localPlayer = SingletonMonoBehaviour<PlayerManager>.Instance.LocalBiker;

        // The point-reward icon is updated only when the local biker has finished; otherwise it
        // keeps its current state.
        if (iconPointReward && localPlayer.isFinish)
        {
            iconPointReward.SetActive(isGotChallenge);
        }

        float TimeToday = RuntimeData.user.info.total.today.time;
        float CalToday = RuntimeData.user.info.total.today.calories;
        float MilesToday = RuntimeData.user.info.total.today.mileages;

        // A comparison of two nullables is false when either one is null, so this block runs only
        // when both exist and the new best is lower. For example, a last best of 600000 ms and a
        // new best of 570000 ms give a difference of 30000 ms, shown as "-" plus 30 seconds.
        if (result.lastBestTime > result.bestTime)
        {

            float valueDif = 0;
            if (result.lastBestTime.HasValue && result.bestTime.HasValue)
            {
                valueDif = (float)result.lastBestTime.Value - (float)result.bestTime.Value;
            }

            if (TimeFinish)
            {

                TimeFinish.text = MyUtils.ConvertSecoundToTime((int)result.bestTime.Value / 1000);
            }

            if (RangerTime)
            {
                RangerTime.text = "-" + MyUtils.ConvertSecoundToTime((int)valueDif / 1000);
            }
            StartCoroutine(TurnOffPopupAfterDelay());

        }
        // Record mode shows the shared ride's title; every other mode shows the course name.
        NameCourse.text = RoomManager.mode == Constants.RECORD?RuntimeData.currentFocusShareRide.title:RuntimeData.courseInfo.Name;

        NameCourse.text = NameCourse.text;


        myRank = result.ranking;

        // Not awaited, so the header text arrives after the rest of the panel is filled.
        UniTaskExtensions.Forget(GetCourseInfo(result.courseId));

        // right panel
        rightPanel.SetActive(false);

        if (SingletonMonoBehaviour<GameController>.Instance.bestResult != null)
        {
            BestRecord.text = "ベストレコード： " + MyUtils.ConvertSecoundToTime((int)SingletonMonoBehaviour<GameController>.Instance.bestResult.time / 1000);
        }
        else
        {
            BestRecord.text = "ベストレコード： " + MyUtils.ConvertSecoundToTime(0);
        }
            Bonus.text = "レースボーナス: 0";
            txtEventRank.text = string.Format("{0}", result.ranking);
            // The ride time is divided by 1000 to get seconds for the HH:MM:SS format.
            txtTime.text = FloatToStringSecondTime(result.time / 1000);
            txtCalories.text = result.calories.ToString("N1") + " <size=50>kcal</size>";
            if (result.mileages < 1000)
            {
                txtDistance.text = result.mileages > 0 ? string.Format("{0:N2} <size=50>m</size>", result.mileages) : "0.0 m";
            }
            else
            {
                txtDistance.text = string.Format("{0:N2} <size=50>km</size>", result.mileages / 1000f);
            }
        ComboInforRace resultTotal = RuntimeData.user.info.total;

        totalKcal.text = string.Format("{0}", (CalToday + result.calories).ToString("N1")) + " <size=50>kcal</size>";
        // The today line adds this ride to the stored today figures. The monthly and weekly lines
        // below show the stored totals as they are.
        totalTime.text = FloatToStringTime((TimeToday + result.time) / 60 / 1000);

        totalMileages.text = ((MilesToday + result.mileages) < 100) ? ("0.0" + " km") :
            (string.Format("{0}", ((MilesToday + result.mileages) / 1000).ToString("N1")) + " <size=50>km</size>");
        monthlyKcal.text = string.Format("{0}", (resultTotal.monthly.calories).ToString("N1")) + " <size=50>kcal</size>";
        monthlyTime.text = FloatToStringTime(((resultTotal.monthly.time / 1000)) / 60);        // sec => minute

        monthlyMileages.text = ((resultTotal.monthly.mileages) < 100) ? ("0.0" + " km") :
            (string.Format("{0}", ((resultTotal.monthly.mileages) / 1000).ToString("N1")) + " <size=50>km</size>");


        weeklyKcal.text = string.Format("{0}", (resultTotal.weekly.calories ).ToString("N1")) + " <size=50>kcal</size>";
        weeklyTime.text = FloatToStringTime((resultTotal.weekly.time / 1000)  / 60);       // sec => minute

        weeklyMileages.text = ((resultTotal.weekly.mileages) < 100) ? ("0.0" + " km") :
            (string.Format("{0}", ((resultTotal.weekly.mileages ) / 1000).ToString("N1")) + " km");


        // Ghost or NPC ranking path. The local result is appended as a GhostInfo, and each entry
        // is given the bike player at its index before sorting, so it keeps that bike after the
        // order changes. Sort relies on GhostInfo's own comparison.
        if (SingletonMonoBehaviour<PlayerManager>.Instance.IsGhostRacingMode || SingletonMonoBehaviour<PlayerManager>.Instance.IsRacingWithNPC)
        {
            RuntimeData.ghostRankingList.Add(new GhostInfo() { id = result.userId, iconUrl = RuntimeData.user.info.iconUrl, name = RuntimeData.user.info.nickname, time = (int)result.time });
            for (int i = 0; i < RuntimeData.ghostRankingList.Count; i++)
            {
                RuntimeData.ghostRankingList[i].bikePlayer = SingletonMonoBehaviour<GameController>.Instance.GetBikePlayer(i);
            }
            RuntimeData.ghostRankingList.Sort();
            for (int i=0; i < RuntimeData.ghostRankingList.Count;i++)
            {
                // The slot rank is the sorted position plus one. The fixed suffix text is removed
                // from each name before display.
                PlayerResultSlot playerSlot = GameObject.Instantiate<GameObject>(playerResultSlot, rightPanelEvent.transform).GetComponent<PlayerResultSlot>();
                Debug.Log("set up slot: " + RuntimeData.ghostRankingList[i].iconUrl);
                playerSlot.SetupSlot(RuntimeData.ghostRankingList[i].id, RuntimeData.ghostRankingList[i].bikePlayer.controller.Player.sessionId, i + 1, RuntimeData.ghostRankingList[i].iconUrl, RuntimeData.ghostRankingList[i].name.Replace("のゴースト",string.Empty), MyUtils.ConvertSecoundToTime(RuntimeData.ghostRankingList[i].time / 1000),true,false, false);
                SingletonMonoBehaviour<GameController>.Instance.newListPlayer.Add(playerSlot);
                Debug.Log("set up slot training");
                GetPlayerRank(RuntimeData.ghostRankingList[i].id, playerSlot).Forget();
            }
        }
        else
        {
            // In record mode, the local player is added to the players list if its session id is
            // missing, so the local player is ranked with the others.
            if (RoomManager.mode == Constants.RECORD)
            {
                if (!SingletonMonoBehaviour<GameController>.Instance.players.Any(x => x.sessionId == SingletonMonoBehaviour<ListPlayerPanel>.Instance.localPlayer.player.sessionId))
                {
                    SingletonMonoBehaviour<GameController>.Instance.players.Add(SingletonMonoBehaviour<ListPlayerPanel>.Instance.localPlayer.player);
                }
                Debug.LogError($"Check: local distance: {SingletonMonoBehaviour<ListPlayerPanel>.Instance.localPlayer.player.distance} - lengthCourse: {SingletonMonoBehaviour<CourseDataEncoder>.Instance.lengthCourse}");
            }
            // Riders who finished by distance come first, ordered by rank ascending; the rest
            // follow, ordered by time descending. The int.MinValue keys make each group's key
            // constant for riders of the other group, so that key does not reorder them.
            var sortedPlayers = SingletonMonoBehaviour<GameController>.Instance.players
                .OrderByDescending(o => o.IsFinishByDistance())
                .ThenBy(o => o.IsFinishByDistance() ? o.rank : int.MinValue)
                .ThenByDescending(o => !o.IsFinishByDistance() ? o.time : int.MinValue).ToList();
            // The highest rank among riders whose distance reached the course length, or 0 when
            // none did. New ranks are counted on from this value.
            var preRank = SingletonMonoBehaviour<GameController>.Instance.players.
                Where(o => o.distance >= SingletonMonoBehaviour<CourseDataEncoder>.Instance.lengthCourse).
                OrderByDescending(p => p.rank).
                FirstOrDefault()?.rank ?? 0;
            for (int i = 0; i < sortedPlayers.Count; i++)
            {
                // Both flags need IsFinish. The first is set when the distance reached the course
                // length, and the second when it fell short.
                var isDnfPlayer = sortedPlayers[i].IsFinish() && sortedPlayers[i].distance >= SingletonMonoBehaviour<CourseDataEncoder>.Instance.lengthCourse;
                var isDnfPlayer2 = sortedPlayers[i].IsFinish() && sortedPlayers[i].distance < SingletonMonoBehaviour<CourseDataEncoder>.Instance.lengthCourse;
                // A slot is made for riders ranked at or above the local result's ranking, and for
                // any rider with either flag set, but only once per session id.
                if (sortedPlayers[i].rank <= result.ranking || isDnfPlayer2 || isDnfPlayer)
                {
                    if (!createdResult.Any(x => x == sortedPlayers[i].sessionId))
                    {
                        PlayerResultSlot playerSlot = Instantiate(playerResultSlot, rightPanelEvent.transform).GetComponent<PlayerResultSlot>();
                        createdResult.Add(sortedPlayers[i].sessionId);
                        if (isDnfPlayer2)
                        {
                            // Riders flagged short of the course get consecutive ranks after
                            // preRank. For example, with preRank 3, two such riders become 4 and
                            // 5.
                            sortedPlayers[i].rank = ++preRank;
                        }
                        // The last three arguments are the first flag, whether the rider is the
                        // shared ride's host, and whether it is the local player.
                        playerSlot.SetupSlot((int)sortedPlayers[i].userId, sortedPlayers[i].sessionId, sortedPlayers[i].rank, sortedPlayers[i].iconUrl, sortedPlayers[i].name, MyUtils.ConvertSecoundToTime((int)sortedPlayers[i].time / 1000), isDnfPlayer, (int)sortedPlayers[i].userId == RuntimeData.currentFocusShareRide.hostId, sortedPlayers[i].sessionId == SingletonMonoBehaviour<PlayerManager>.Instance.LocalBiker.controller.Player.sessionId);

                        SingletonMonoBehaviour<GameController>.Instance.newListPlayer.Add(playerSlot);
                        UniTaskExtensions.Forget(GetPlayerRank((int)sortedPlayers[i].userId, playerSlot));
                        // The popup opens only when the local player is sorted first and has the
                        // first flag set.
                        if (sortedPlayers[i].isLocalPlayer && i == 0)
                        {
                            if (isDnfPlayer)
                            {
                                popupPanel.SetActive(true);
                            }
                        }
                        Debug.Log($"<color=cyan>set up slot share ride: {sortedPlayers[i].name} - rank: {sortedPlayers[i].rank}</color>");
                    }
                }
                else
                {
                    Debug.Log("set up slot share ride khong hop le");
                }
            }
        }
    }

    /// <summary>
    /// Adds a slot for one rider after the results are up. It is ignored before _isFinish and in
    /// solo ghost or NPC races.
    /// </summary>
    public void UpdateEventResult(Player player)
    {
        if (!_isFinish || (RoomManager.mode == Constants.SOLO && ( SingletonMonoBehaviour<PlayerManager>.Instance.IsGhostRacingMode || SingletonMonoBehaviour<PlayerManager>.Instance.IsRacingWithNPC)))
        {
            Debug.Log($"<color=lime>UpdateEventResult slot: {player.name} - _isFinish: false</color>");
            return;
        }
        // Duplicates are detected by session id against the slots already listed and the sessions already given a slot.
        if (SingletonMonoBehaviour<GameController>.Instance.newListPlayer.All(x => x.SessionId != player.sessionId) && !createdResult.Contains(player.sessionId))
        {
            PlayerResultSlot playerSlot = Instantiate(playerResultSlot, rightPanelEvent.transform).GetComponent<PlayerResultSlot>();
            createdResult.Add(player.sessionId);
            // A rider whose distance did not reach the course length, or who has not finished,
            // gets the next rank after the highest rank among riders who reached it. For example,
            // when no one has reached it, the rank is 1.
            var isDnfPlayer = player.IsFinish() && player.distance >= SingletonMonoBehaviour<CourseDataEncoder>.Instance.lengthCourse; 
            if (!isDnfPlayer)
            {
                var preRank = SingletonMonoBehaviour<GameController>.Instance.players.
                    Where(o => o.distance >= SingletonMonoBehaviour<CourseDataEncoder>.Instance.lengthCourse).
                    OrderByDescending(p => p.rank).
                    FirstOrDefault()?.rank ?? 0;
                player.rank = ++preRank;
            }
            // This overload is called without the local-player argument that ShowEvent passes.
            playerSlot.SetupSlot((int)player.userId, player.sessionId, player.rank, player.iconUrl, player.name, MyUtils.ConvertSecoundToTime((int)player.time / 1000), isDnfPlayer, (int)player.userId == RuntimeData.currentFocusShareRide.hostId);
            SingletonMonoBehaviour<GameController>.Instance.newListPlayer.Add(playerSlot);
            GetPlayerRank((int)player.userId, playerSlot).Forget();
            Debug.Log($"<color=lime>UpdateEventResult slot: {player.name} - rank: {player.rank} - distance: {player.distance}</color>");
        }
    }

    /// <summary>
    /// Sets the header for an early exit. Modes 1 and 4 use fixed text, with a ghost variant in
    /// solo ghost racing, and modes 2 and 3 take it from GetCourseInfo. BestTime is in milliseconds
    /// and defaults to 0, which shows zero.
    /// </summary>
    public void ShowQuickLeave(int BestTime = 0)
    {
        if (jp.co.galvivio.Application.RoomManagement.RoomManager.mode == 1 || jp.co.galvivio.Application.RoomManagement.RoomManager.mode == 4)
        {
            if(RoomManager.mode == 1)
            {
                txtresultHeader.text = "<size=25>シェアライド</size>\nresult";

            }
            else if(RoomManager.mode == Constants.SOLO && SingletonMonoBehaviour<PlayerManager>.Instance.IsGhostRacingMode)
            {
                txtresultHeader.text = "ゴースト";
            }
            else
            {
                txtresultHeader.text = "ソロライド";

            }
        }
        else if (jp.co.galvivio.Application.RoomManagement.RoomManager.mode == 2 || jp.co.galvivio.Application.RoomManagement.RoomManager.mode == 3)
        {

            GetCourseInfo(RuntimeData.curentFocusCourse.id).Forget();
        }

        txtEventDetail.gameObject.SetActive(false);
        BestRecord.text = "ベストレコード：" + MyUtils.ConvertSecoundToTime(BestTime / 1000);
        Bonus.text = "レースボーナス: 0";

    }

    /// <summary>
    /// Shows the loading object and disconnects from the room before clearing player data and
    /// loading the home scene.
    /// </summary>
    void BackToTitle()
    {
        if (objLoading != null)
        {
            objLoading.SetActive(true);
        }
        RoomManager.Disconnect();
        SingletonMonoBehaviour<PlayerManager>.Instance.ClearData();
        SceneManager.LoadScene("HomeScene");
    }

    /// <summary>
    /// Fetches the user's best results and the pro ghosts in parallel, and waits for both before
    /// either array is read.
    /// </summary>
    private async UniTask GetGhostList(int courseId)
    {
        ResultGame[] userGhost = null;
        GhostInfo[] ghostPro = null;

        async UniTask LoadUserGhost()
        {
            userGhost = await Networking.Api.Courses.GetTraningBestResults(courseId);
        }

        async UniTask LoadGhostPro()
        {
            ghostPro = await Networking.Api.Courses.GetGhost(courseId);
        }

        await UniTask.WhenAll(new UniTask[] { LoadUserGhost(), LoadGhostPro() });
        Debug.LogError($"GetBestResult: {userGhost.Length}");

        m_bestResultList.Clear();

        // Four results are taken when the user's own result is among them, otherwise three. Take
        // runs before OrderBy, so it picks the first entries in server order and then sorts only
        // those by time.
        int count = userGhost.FirstOrDefault(x => x.userId == RuntimeData.user.info.userId) == null ? 3 : 4;
        m_bestResultList.AddRange(userGhost.Take(count).OrderBy(x => x.time).Select(x => new GhostData<ResultGame>(x.id, x, x.playerName, "")));

        m_bestResultList.AddRange(ghostPro.Select(x => new GhostData<GhostInfo>(x.id, x, x.displayName, "")));

        m_npcList.Clear();
        // The next three results after those taken become NPCs. For example, with 10 results
        // including the user's, entries 0–3 are listed and entries 4–6 become NPCs.
        m_npcList.AddRange(userGhost.Skip(count).Take(3).Select(x => new GhostInfo() { id = x.id, iconUrl = x.iconUrl, name = x.playerName, time = (int)x.time }));

        Debug.LogError($"npc_list: {JsonConvert.SerializeObject(m_npcList)}");

        scrollPlayer.Initialize(m_bestResultList, null, 0);
    }

    /// <summary>
    /// A null response or a rank id of 0 clears the slot's rank sprite; any other id is resolved to
    /// its sprite.
    /// </summary>
    private async UniTask GetPlayerRank(int userId, PlayerResultSlot userItem)
    {
        var playerRankLevel = await Networking.Api.RankLevel.GetPlayerRankLevel(userId);
        userItem.SetRankSprite(playerRankLevel == null || playerRankLevel.RankId == 0 ? null : userRankLevelResolver.GetRankSprite(playerRankLevel.RankId));
    }

    /// <summary>
    /// Loads the share-ride players for a course into m_PlayerList. The scroll view gets one empty
    /// ItemDataBase per player, so its row count matches the player count.
    /// </summary>
    private async UniTask GetPlayersList(int courseId)
    {
        PlayerInfo[] sharePlayer = null;

        async UniTask LoadSharePlayer()
        {
            sharePlayer = await Networking.Api.Courses.GetShareRidePlayer(courseId);
        }

        await UniTask.WhenAll(new UniTask[] { LoadSharePlayer() });

        m_PlayerList.Clear();
        for (int i = 0; i < sharePlayer.Length; i++)
        {
            m_PlayerList.Add(new UserInfo() { nickname = sharePlayer[i].nickname, iconUrl = sharePlayer[i].iconUrl });
            Debug.Log("still ok here "+sharePlayer.Length+ "index "+ i+ "name "+sharePlayer[i].nickname);
        }

        var list = new List<ItemDataBase>();
        foreach (var item in sharePlayer)
        {
            list.Add(new ItemDataBase());
        }

        scrollPlayer.Initialize(list, null, 0);
    }
}
