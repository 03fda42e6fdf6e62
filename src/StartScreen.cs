/*
 * Drives the title screen. On start it applies the saved resolution, shows a loading overlay,
 * loads app config, Addressables, the remote title background and the avatar icon in parallel, and
 * fades the overlay out once the background is ready. During that load, UpdateVersion compares the
 * server's version info with this build and with hashes kept in PlayerPrefs, then shows the update
 * panel, refreshes the remote catalog silently, or continues. Each path then loads config and
 * calls Init, which picks which panel to show and wires the buttons. A 401 error with config
 * already loaded skips loading and jumps to account change.
 */
using System;
using System.Collections;
using AddressableUtils.Preset;
using WELVOVEX;
using static Networking.Api;
using UniRx.Async;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using jp.co.galvivio.Application.RoomManagement;
using Screen = UnityEngine.Screen;
public class StartScreen : MonoBehaviour
{
    [SerializeField] private GameObject rememberMePanel;
    [SerializeField] private GameObject notRememberMePanel;
    [SerializeField] private GameObject loginPanel;
    [SerializeField] private GameObject loading;
    [SerializeField] private UpdateScreen updatePanel;
    [SerializeField] private Button btnLogin;
    [SerializeField] private Button btnStart;
    [SerializeField] private Button btnChangeAccount;
    [SerializeField] private Text txtNickName;
    [SerializeField] private Text txtapplicationVersion;
    [SerializeField] private Image imgIcon;
    [Inject] readonly ConfigDataManager configDataManager = null;
    [SerializeField] private Image titleBG;
    [Inject] readonly RemoteResourceResolver remoteResourceResolver = null;
    [Inject] readonly ErrorResolver _errorResolver = null;

    private void Awake()
    {
        // Width and height are saved only when the keys are absent, so they keep the values from
        // the first launch that wrote them.
        if (!PlayerPrefs.HasKey("SCREEN_WIDTH"))
            PlayerPrefs.SetInt("SCREEN_WIDTH", Screen.width);
        if (!PlayerPrefs.HasKey("SCREEN_HEIGHT"))
            PlayerPrefs.SetInt("SCREEN_HEIGHT", Screen.height);

        SleepPreventer.AllowSleep();
    }   

    private async void Start()
    {
        // Handles a return after an unauthorized response. The panels are rebuilt, the
        // change-account button is clicked in code to move to the login panel, and the error is
        // cleared so the next Start takes the normal path.
        if (_errorResolver.CurrentErrorCode == 401 && configDataManager.isLoaded)
        {
            Init();
            btnChangeAccount?.onClick.Invoke();
            loading.SetActive(false);
            _errorResolver.ClearError();
            return;
        }

        // FULLSCREEN defaults to 1, meaning full screen, and VIDEO_RESOLUTION defaults to 0. An
        // index outside 0 to 3 matches no case and leaves the resolution unchanged.
        var isFullScreen = PlayerPrefs.GetInt("FULLSCREEN", defaultValue: 1) == 1;
        var s_screenResolutionIndex = PlayerPrefs.GetInt("VIDEO_RESOLUTION", defaultValue: 0);

        switch (s_screenResolutionIndex)
        {
            case 0:
                // Height is capped at 1400 and the width keeps OptionCanvas's aspect ratio. For
                // example, 3840x2160 gives a height of 1400 and a width of 1400*3840/2160 = 2488
                // after integer division.
                var height = Mathf.Clamp(OptionCanvas.GetScreenHeight(), 0, 1400);
                Screen.SetResolution((height * OptionCanvas.GetScreenWidth()) / OptionCanvas.GetScreenHeight(), height, isFullScreen);
                break;
            //1080p
            case 1:
                Debug.Log($"isFullScreen: {isFullScreen} - {BuildForHeight(1080)}p");
                Screen.SetResolution(BuildForHeight(1080), 1080, isFullScreen);
                break;
            //720p
            case 2:
                Debug.Log($"isFullScreen: {isFullScreen} - {BuildForHeight(720)}p");
                Screen.SetResolution(BuildForHeight(720), 720, isFullScreen);
                break;
            //576p
            case 3:
                Debug.Log($"isFullScreen: {isFullScreen} - {BuildForHeight(576)}p");
                Screen.SetResolution(BuildForHeight(576), 576, isFullScreen);
                break;
        }

        loading.SetActive(true);
        
        remoteResourceResolver.TitleBackgroundProperty.Subscribe(bg =>
        {
            if (bg != null && titleBG != null)
            {
                titleBG.sprite = bg;
            }
        });

        remoteResourceResolver.AvatarIconProperty.Subscribe(avatarIcon =>
        {
            if (avatarIcon != null && imgIcon != null)
            {
                imgIcon.sprite = avatarIcon;
            }
        });

        // The version check runs inside InitializeAddressableAsync, so the overlay stays until
        // that check returns, and then until the title background has loaded.
        await UniTask.WhenAll(AppConfig.Load(), InitializeAddressableAsync(), remoteResourceResolver.Load(), remoteResourceResolver.LoadAvatarIcon());
        await UniTask.WaitUntil(() => remoteResourceResolver.IsTitleBGLoaded);
        StartCoroutine(FadeController.Instance.ScreenFadeOut(loading));
    }

    public GameObject ReturnLoginPanel()
    {
        return loginPanel;
    }

    void Init()
    {
        // Remember-me defaults to on. The remembered-user panel is chosen only when USER_ID also
        // holds a value.
        bool s_isRememberMe = PlayerPrefs.GetInt("REMEMBER_ME", 1) == 1 ? true : false;
        bool s_isCheckUserID = !PlayerPrefs.GetString("USER_ID", "").Equals("") ? true : false;
        int countStartApp = PlayerPrefs.GetInt("COUNT_START_APP", defaultValue: 0);

        AssetModels.Instance.LoadAsset(configDataManager.masterCharacterContainer.DataList, configDataManager.masterUserIconContainer.DataList);
        // On the first launch (counter 0), only the login panel is shown and the counter is raised
        // to 1. The method then returns before any button listener is added.
        if (countStartApp == 0)
        {
            loginPanel.SetActive(true);
            rememberMePanel.SetActive(false);
            notRememberMePanel.SetActive(false);
            PlayerPrefs.SetInt("COUNT_START_APP", ++countStartApp);
            return;
        }
        else if (s_isRememberMe && s_isCheckUserID)
        {
            rememberMePanel.SetActive(true);
            notRememberMePanel.SetActive(false);
            txtNickName.text = PlayerPrefs.GetString("NICKNAME", "");
        }
        else
        {
            notRememberMePanel.SetActive(true);
            rememberMePanel.SetActive(false);
        }

        // These buttons respond only after an Init that got past the first-launch check. Login and
        // change-account each fade from their own panel into the login panel.
        btnLogin.onClick.AddListener(() => { StartCoroutine(FadeController.Instance.ScreenTransit(notRememberMePanel, loginPanel)); });
        btnStart.onClick.AddListener(AutoLogin);
        btnChangeAccount.onClick.AddListener(() => StartCoroutine(FadeController.Instance.ScreenTransit(rememberMePanel, loginPanel)));
    }

    /// <summary>
    /// Checks run in a fixed order, and each one that matches returns: no server info, an asset
    /// version mismatch, a hash equal to the build's, a changed stored hash, invalid local assets,
    /// a stored hash different from the build's, and finally the plain path. Config is loaded
    /// before Init on every path because Init reads the master character and user icon lists.
    /// </summary>
    private async UniTask UpdateVersion()
    {
        await AppVersion.GetAppVersionInfoLatest();

        // With no server version info, the game continues without any update check.
        if (RuntimeData.appVersion == null)
        {
            await configDataManager.Load();
            Init();
            return;
        }

        // The server reports a different asset version, so it is asked about this build's version.
        // If it knows that version, the app itself needs updating and the panel opens in Version
        // mode.
        if (RuntimeData.appVersion.assetVersion != AddressableManager.BuildInfo.AssetVerson)
        {
            var appver = await AppVersion.GetAppVersionInfo(AddressableManager.BuildInfo.AssetVerson);
            if (appver != null)
            {
                await configDataManager.Load();
                Init();
                RuntimeData.appVersion.mode = UpdateMode.Version;
                updatePanel.Show(RuntimeData.appVersion);
                return;
            }
            else
            {
                // Otherwise the build's version and hash are copied into RuntimeData. The next
                // check then matches and the flow takes the path that downloads nothing.
                RuntimeData.appVersion.assetVersion = AddressableManager.BuildInfo.AssetVerson;
                RuntimeData.appVersion.assetHash = AddressableManager.BuildInfo.AssetHash;
            }
        }

        if (RuntimeData.appVersion.assetHash == AddressableManager.BuildInfo.AssetHash)
        {
            await configDataManager.Load();
            if (PlayerPrefs.GetString("version") != RuntimeData.appVersion.applicationVersion)
            {
                PlayerPrefs.SetString("version", RuntimeData.appVersion.applicationVersion);
                FindObjectOfType<ShowVersionText>().UpdateVersion();
            }
            Init();
            Debug.Log("Assethash: " + RuntimeData.appVersion.assetHash);
            return;
        }

        // PlayerPrefs maps each asset version to the hash last installed for it. If no entry
        // exists, the build's hash is assumed.
        var currentAssetHash = PlayerPrefs.GetString(RuntimeData.appVersion.assetVersion, AddressableManager.BuildInfo.AssetHash);
        if (currentAssetHash != RuntimeData.appVersion.assetHash)
        {
            await configDataManager.Load();
            AssetModels.Instance.LoadAsset(configDataManager.masterCharacterContainer.DataList, configDataManager.masterUserIconContainer.DataList);
            // The user confirms the download in the update panel. The callback stores the new hash
            // and version before it updates the catalog, reloads config and rebuilds the panels.
            updatePanel.Show(RuntimeData.appVersion, async () =>
            {
                PlayerPrefs.SetString(RuntimeData.appVersion.assetVersion, RuntimeData.appVersion.assetHash);
                PlayerPrefs.SetString("version", RuntimeData.appVersion.applicationVersion);
                FindObjectOfType<ShowVersionText>().UpdateVersion();
                await AddressableManager.UpdateRemoteCatalogAsync(RuntimeData.appVersion.assetHash);
                await configDataManager.Load();
                updatePanel.gameObject.SetActive(false);
                Init();
                Debug.Log("Assethash: " + RuntimeData.appVersion.assetHash);
            });
            return;
        }

        // Reached when the stored hash already matches the server. Local assets that fail
        // IsValidAsset are downloaded again through the same panel flow, but no hash entry is
        // written.
        if (!updatePanel.IsValidAsset())
        {
            await configDataManager.Load();
            AssetModels.Instance.LoadAsset(configDataManager.masterCharacterContainer.DataList, configDataManager.masterUserIconContainer.DataList);
            updatePanel.Show(RuntimeData.appVersion, async () =>
            {
                await AddressableManager.UpdateRemoteCatalogAsync(RuntimeData.appVersion.assetHash);
                await configDataManager.Load();
                updatePanel.gameObject.SetActive(false);
                PlayerPrefs.SetString("version", RuntimeData.appVersion.applicationVersion);
                FindObjectOfType<ShowVersionText>().UpdateVersion();
                Init();
                Debug.Log("Assethash: " + RuntimeData.appVersion.assetHash);
            });
            return;
        }

        // This lookup gives no build-hash default, so an asset version never written to
        // PlayerPrefs also counts as different. The catalog is then refreshed without showing the
        // panel.
        if (PlayerPrefs.GetString(RuntimeData.appVersion.assetVersion) != AddressableManager.BuildInfo.AssetHash)
        {
            await AddressableManager.UpdateRemoteCatalogAsync(RuntimeData.appVersion.assetHash);
            await configDataManager.Load();
            Init();
            Debug.Log("Assethash: " + RuntimeData.appVersion.assetHash);
            return;
        }

        await configDataManager.Load();
        Init();
        Debug.Log("Assethash: " + RuntimeData.appVersion.assetHash);
    }

    void AutoLogin()
    {
        StartCoroutine(FadeController.Instance.ScreenFadeIn(loading, 0f, () =>
        {
            // Needs a LoginScreen on the same GameObject. The world room connection starts first,
            // and auto-login runs after the loading overlay has faded in.
            RoomManager.QuickConnect("WORLDROOM", null, Room.WORLD_ROOM);
            GetComponent<LoginScreen>().AutoLogin();
        }));
    }

    IEnumerator LoadImageURL(string URL)
    {
        byte[] image;
        image = System.IO.File.ReadAllBytes(URL);

        Texture2D tex = new Texture2D(8, 8);
        tex.LoadImage(image);
        imgIcon.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
        yield return null;
    }

    private async UniTask InitializeAddressableAsync()
    {
        // Addressables finish initializing before UpdateVersion reads BuildInfo and may update the
        // remote catalog.
        await AddressableManager.InitializeAsync();
        await UpdateVersion();
    }

    internal static int BuildForHeight(int height)
    {
        // Returns the integer width that keeps the current screen aspect at the given height. For
        // example, a 1920x1200 screen and a height of 1080 give 1080*1920/1200 = 1728. Multiplying
        // first keeps integer division from truncating the ratio.
        return height * Screen.width / Screen.height;
    }
}
