/*
 * Backs the options screen: music, sound and voice-chat volumes, screen resolution and fullscreen
 * mode, gift-code entry, account deletion, legal links and quitting. Every setting is applied at
 * once and stored in PlayerPrefs under fixed keys, and saved values are restored into the controls
 * on Awake and Start. Resolution sizes come from a native plugin's screen width and height and are
 * scaled by a cached aspect ratio. A flag on the dropdown's ToggleClick component records whether
 * the resolution changed while the screen was open, which decides whether OK applies it again.
 */
using System.Runtime.InteropServices;
using UniRx.Async;
using UnityEngine;
using UnityEngine.UI;

public class OptionCanvas : MonoBehaviour
{
    [SerializeField] private Slider musicSlider;
    [SerializeField] private Slider soundSlider;
    [SerializeField] private Slider voiceChatSlider;
    [SerializeField] private Dropdown resolutionDropDown;
    [SerializeField] private Toggle windowToggle;
    [SerializeField] private Toggle fullScreenToggle;
    [SerializeField] private Button btnSetDefault;
    [SerializeField] private Button btnOK;
    [SerializeField] private GameObject ScreenMode;
    [SerializeField] private Button btnDelete;
    [SerializeField] private Button btnPolicy;
    [SerializeField] private Button btnService;
    [SerializeField] private Button btnCancelSubsciption;
    [SerializeField] private GameObject giftcodePanel;
    [SerializeField] private Button btnGiftCode;
    [SerializeField] private Button btnConfirmGiftCode;
    [SerializeField] private InputField giftCodeInputField;

    private enum VideoResolution
    {
        VIDEO_DEFAULT,
        VIDEO_1080,
        VIDEO_720,
        VIDEO_576
    }

    private int? _resolutionFullSceneWidth = null;

    /// <summary>
    /// Read from PlayerPrefs once, falling back to the current Screen.width, then cached for the
    /// object's lifetime.
    /// </summary>
    public int ResolutionFullSceneWidth
    {
        get
        {
            int _resolutionFullSceneWidth = this._resolutionFullSceneWidth ?? default(int);
            if (!this._resolutionFullSceneWidth.HasValue)
            {
                _resolutionFullSceneWidth = PlayerPrefs.GetInt(SCREEN_WIDTH, Screen.width);
                this._resolutionFullSceneWidth = _resolutionFullSceneWidth;
                return _resolutionFullSceneWidth;
            }
            return _resolutionFullSceneWidth;
        }
    }

    private int? _resolutionFullSceneHeight = null;

    /// <summary>
    /// Read from PlayerPrefs once, falling back to the current Screen.height, then cached like the
    /// width.
    /// </summary>
    public int ResolutionFullSceneHeight
    {
        get
        {
            int _resolutionFullSceneHeight = this._resolutionFullSceneHeight ?? default(int);
            if (!this._resolutionFullSceneHeight.HasValue)
            {
                _resolutionFullSceneHeight = PlayerPrefs.GetInt(SCREEN_HEIGHT, Screen.height);
                this._resolutionFullSceneHeight = _resolutionFullSceneHeight;
                return _resolutionFullSceneHeight;
            }
            return _resolutionFullSceneHeight;
        }
    }

    public const string SCREEN_WIDTH = "SCREEN_WIDTH";

    public const string SCREEN_HEIGHT = "SCREEN_HEIGHT";

    /// <summary>
    /// Native functions in the SleepPrevent library that report the display's width and height in
    /// pixels.
    /// </summary>
    [DllImport("SleepPrevent")]
    public static extern int GetScreenWidth();

    [DllImport("SleepPrevent")]
    public static extern int GetScreenHeight();

    /// <summary>
    /// Upper bound on the height chosen by the default resolution option.
    /// </summary>
    public const int MAX_HEIGHT = 1400;

    private float? _aspectRatio = null;

    /// <summary>
    /// Worked out on first access from the native screen size and cached, so later display changes
    /// are not reflected; a 2560x1440 screen gives about 1.778.
    /// </summary>
    public float? AspectRatio
    {
        get
        {
            float num = this._aspectRatio ?? default(float);
            if (!this._aspectRatio.HasValue)
            {
                num = (float)GetScreenWidth() / (float)GetScreenHeight();
                this._aspectRatio = num;
                return num;
            }
            return num;
        }
    }

    private void Awake()
    {
        // These values are set before any listener is attached in Start, so restoring them does
        // not trigger the save handlers.
        musicSlider.value = PlayerPrefs.GetFloat("MUSIC_VOLUME", 0.1f);
        soundSlider.value = PlayerPrefs.GetFloat("SOUND_VOLUME", 0.2f);
        resolutionDropDown.value = PlayerPrefs.GetInt("VIDEO_RESOLUTION", 0);
        ScreenMode.SetActive(true);
    }

    private void Start()
    {
        // The stored FULLSCREEN flag defaults to 1, so the windowed toggle is off unless 0 was
        // saved.
        windowToggle.isOn = PlayerPrefs.GetInt("FULLSCREEN", 1) == 0;

        btnOK.onClick.AddListener(SaveSetting);
        btnSetDefault.onClick.AddListener(SetDefaultValue);

        musicSlider.onValueChanged.AddListener(SaveMusic);

        soundSlider.onValueChanged.AddListener(SaveSound);

        voiceChatSlider.onValueChanged.AddListener(SaveVoiceChat);
        // The value is set after its listener is attached, so restoring it also calls
        // SaveVoiceChat and applies the stored volume to the SoundManager.
        voiceChatSlider.value = PlayerPrefs.GetFloat("VOICE_CHAT_VOLUME", 0.2f);

        resolutionDropDown.onValueChanged.AddListener(CheckResolutionChange);

        fullScreenToggle.onValueChanged.AddListener(SaveFullScreen);

        btnPolicy.onClick.AddListener(() => Application.OpenURL("http://service.example/privacypolicy/"));
        btnService.onClick.AddListener(() => Application.OpenURL("https://service.example/terms/"));

        // Account deletion runs only after the user confirms in a yes/no popup, and is started
        // without awaiting.
        btnDelete.onClick.AddListener(() => {    
            var popup = UIPopupYesNo.Open("退会するとアカウントが削除され、これまで獲得したポイントやアイテムが消滅します。\r\n" +
                                          "本当に退会しますか？", () => DeleteAccount().Forget());
            popup.SetTitle("退会確認");
        });
        btnConfirmGiftCode.onClick.AddListener(async () =>
        {
            // An empty code is ignored without any popup.
            if (!string.IsNullOrEmpty(giftCodeInputField.text))
            {
                var post = new PostSubscriptionGiftCode.PostObject
                {
                    Code = giftCodeInputField.text
                };
                var success = await IAPManager.Instance.SubscriptionByGiftCode(post);
                if (success)
                {
                    giftcodePanel.SetActive(false);
                    // After a successful code, the gift-code button is enabled again only if the
                    // user is still not premium.
                    SetActiveGiftCode(!RuntimeData.isPremium);
                    ShowPopup("招待コード入力","招待コード入力に成功しました。");
                }
                else
                {
                    ShowPopup("招待コード入力","入力されたコードが正しくありません。");
                }
            }
        });

        // The cancel-subscription button is shown only on Windows and Mac builds.
        btnCancelSubsciption.gameObject.SetActive(RuntimeData.RuntimePlatform == Platforms.Win  ||  RuntimeData.RuntimePlatform == Platforms.Mac);
        btnCancelSubsciption.onClick.AddListener(IAPManager.Instance.CancelSubscription);

        if (RuntimeData.RuntimePlatform == Platforms.Android  ||  RuntimeData.RuntimePlatform == Platforms.iOS)
        {
            // On Android and iOS the gift-code button is moved into the position of the hidden
            // cancel-subscription button.
            btnGiftCode.transform.localPosition = btnCancelSubsciption.transform.localPosition;
        }
    }
    /// <summary>
    /// Besides toggling interactivity, the label is greyed so a disabled button looks disabled.
    /// </summary>
    void SetActiveGiftCode(bool isActive)
    {
        btnGiftCode.interactable = isActive;
        btnGiftCode.GetComponentInChildren<Text>().color = isActive ? Color.white : Color.gray;
    }

    private void OnEnable() {
        // Clearing the flag each time the screen opens means OK reapplies the resolution only if
        // the dropdown changed during this visit.
        resolutionDropDown.GetComponent<ToggleClick>().isResolutionClick = false;
        giftCodeInputField.text = string.Empty;
        SetActiveGiftCode(!RuntimeData.isPremium);
        var livestreamController = FindObjectOfType<LivestreamController>();
        if (livestreamController != null) {
            // While a livestream controller exists, its web view is hidden until this screen, the
            // license screen and the change-password screen are all inactive; FindObjectOfType
            // with true also finds inactive screens.
            UniTask.Void(async () => {
                var licenseUI = FindObjectOfType<LicenseControl>(true);
                var changePwUI = FindObjectOfType<ChangePasswordScreen>(true);
                livestreamController.SetCanvasWebViewVisible(false);
                await UniTask.WaitUntil(() => !isActiveAndEnabled && !licenseUI.isActiveAndEnabled && !changePwUI.isActiveAndEnabled);
                livestreamController.SetCanvasWebViewVisible(true);
            });
        }
    }

    private void Update()
    {
    }

    private async UniTask DeleteAccount()
    {
        // Logs out only if deletion succeeded; a failure leaves the user signed in with no
        // message.
        var success = await Networking.Api.Auth.DeleteAccount();
        if (success) {
            FindObjectOfType<WELVOVEX_quit>().Logout();
        }
    }

    /// <summary>
    /// Applies the volume to the SoundManager right away and stores it; the store is written out
    /// when PlayerPrefs.Save runs, as in SaveResolution.
    /// </summary>
    public void SaveMusic(float value)
    {
        SoundManager.Instance.SetMusicVolume(value);

        PlayerPrefs.SetFloat("MUSIC_VOLUME", value);
    }

    public void SaveSound(float value)
    {
        SoundManager.Instance.SetSoundVolume(value);

        PlayerPrefs.SetFloat("SOUND_VOLUME", value);
    }

    public void SaveVoiceChat(float value)
    {
        SoundManager.Instance.SetVoiceChatVolume(value);
        PlayerPrefs.SetFloat("VOICE_CHAT_VOLUME", value);
    }
    /// <summary>
    /// Applies a resolution picked in the dropdown at once and marks it changed for SaveSetting.
    /// </summary>
    public void CheckResolutionChange(int value)
    {
        SaveResolution(value);
        resolutionDropDown.GetComponent<ToggleClick>().isResolutionClick = true;
    }

    public void SaveResolution(int value)
    {
        // Width follows the cached aspect ratio: 720 * 1.778 truncates to 1280.
        int CalculateWidth(int height)
        {
            return (int) (height * AspectRatio.Value);
        }

        switch (value)
        {
            case (int)VideoResolution.VIDEO_DEFAULT:
                {
                    // The default uses the native screen height capped at MAX_HEIGHT; a
                    // 2160-pixel-high display with a 1.778 ratio gives 1400 and a width of 2488.
                    var height = Mathf.Clamp(GetScreenHeight(), 0, MAX_HEIGHT);
                    Screen.SetResolution(CalculateWidth(height), height, fullScreenToggle.isOn);
                    break;
                }
            case (int)VideoResolution.VIDEO_1080:
                Screen.SetResolution(CalculateWidth(1080), 1080, fullScreenToggle.isOn);
                break;
            case (int)VideoResolution.VIDEO_720:
                Screen.SetResolution(CalculateWidth(720), 720, fullScreenToggle.isOn);
                break;
            case (int)VideoResolution.VIDEO_576:
                Screen.SetResolution(CalculateWidth(576), 576, fullScreenToggle.isOn);
                break;
        }
        // Any dropdown index, including one no case matches, is still stored, and the stores are
        // flushed to disk here.
        PlayerPrefs.SetInt("FULLSCREEN", fullScreenToggle.isOn ? 1 : 0);
        PlayerPrefs.SetInt("VIDEO_RESOLUTION", value);
        PlayerPrefs.Save();

        var encoder = FindObjectOfType<CourseDataEncoder>();
        if (encoder != null)
        {
            // Any course data encoder present is asked to redraw its altitude chart after the
            // change.
            StartCoroutine(encoder.UpdateAltitudeChart());
        }
    }

    public void SaveFullScreen(bool value)
    {
        int CalculateWidth(int height)
        {
            return (int) (height * AspectRatio.Value);
        }

        // Resolution and fullscreen are applied only on desktop platforms; on Android and iOS the
        // values are just stored.
        if (RuntimeData.RuntimePlatform != Platforms.Android && RuntimeData.RuntimePlatform != Platforms.iOS)
        {
            switch (resolutionDropDown.value)
            {
                case (int)VideoResolution.VIDEO_DEFAULT:
                    {
                        var height = Mathf.Clamp(GetScreenHeight(), 0, MAX_HEIGHT);
                        Screen.SetResolution(CalculateWidth(height), height, value);
                        break;
                    }
                case (int)VideoResolution.VIDEO_1080:
                    Screen.SetResolution(CalculateWidth(1080), 1080, value);
                    break;
                case (int)VideoResolution.VIDEO_720:
                    Screen.SetResolution(CalculateWidth(720), 720, value);
                    break;
                case (int)VideoResolution.VIDEO_576:
                    Screen.SetResolution(CalculateWidth(576), 576, value);
                    break;
            }
        }
        PlayerPrefs.SetInt("FULLSCREEN", value ? 1 : 0);
        PlayerPrefs.SetInt("VIDEO_RESOLUTION", resolutionDropDown.value);
    }

    public void SaveSetting()
    {
        SaveMusic(musicSlider.value);

        SaveSound(soundSlider.value);

        SaveVoiceChat(voiceChatSlider.value);

        // The resolution is reapplied only when it changed while the screen was open, which avoids
        // resetting the display each time OK is pressed.
        if (resolutionDropDown.GetComponent<ToggleClick>().isResolutionClick)
        {
            SaveResolution(resolutionDropDown.value);
        }

        SingletonMonoBehaviour<ScreenManager>.Instance.OpenOptionScreen(false);
    }

    public void OpenChangePassword()
    {
        SingletonMonoBehaviour<ScreenManager>.Instance.OpenChangePasswordScreen(true);
        SingletonMonoBehaviour<ScreenManager>.Instance.OpenOptionScreen(false);
    }

    /// <summary>
    /// Setting the controls fires their change listeners where a value actually changes, so the
    /// defaults are applied and stored at once, not only when OK is pressed.
    /// </summary>
    public void SetDefaultValue()
    {
        musicSlider.value = 0.1f;
        soundSlider.value = 0.2f;
        voiceChatSlider.value = 0.2f;
        resolutionDropDown.value = 0;
        fullScreenToggle.isOn = true;
    }

    public void OpenLicense()
    {
        SingletonMonoBehaviour<ScreenManager>.Instance.OpenLicenseScreen(true);
        SingletonMonoBehaviour<ScreenManager>.Instance.OpenOptionScreen(false);
    }

    public void EndGameClick()
    {
        var popup = UIPopupManager.CreatePopupByName<UIPopupBase>("PopupYesNo", "ゲームを終了します。よろしいですか？", null);
        popup.OnClickYesCB = EndGame;
        popup.SetTitle("ゲーム終了");
    }

    public void EndGame()
    {
        Application.Quit();
    }

    /// <summary>
    /// Shows a message popup with a title; if CreatePopup returns null, an existing popup found in
    /// the scene is reused and its text replaced.
    /// </summary>
    internal static void ShowPopup(string title, string message)
    {
        var popup = UIPopupManager.CreatePopup<UIPopupBase>(message, null);

        if (popup == null)
        {
            var exist_popup = FindObjectOfType<UIPopupBase>();
            if (exist_popup != null)
            {
                exist_popup.SetMessage(message);
                exist_popup.SetTitle(title);
            }
        }
        else
        {
            popup.SetTitle(title);
        }
    }
}
