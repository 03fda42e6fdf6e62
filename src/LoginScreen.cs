/*
 * Runs the login screen: account and password sign-in, social sign-in through an embedded web
 * view, and the scene change that follows. Saved PlayerPrefs values fill the form in Awake, and
 * Start wires the buttons and may start a stored-credential login. SendLogin calls the auth API,
 * loads per-user new-status repositories, fetches store lists and user info in parallel, then
 * hands off to LoadToTop. For social sign-in, the web view is watched until it reaches the health
 * URL carrying tokens; GetInfoFromToken then parses that URL and goes to TopScene or Register.
 * Update handles the Enter key and keeps the background image in step with the loading and
 * reset-password panels.
 */
using UniRx.Async;
using jp.co.galvivio.Application.RoomManagement;
using static Networking.Api;
using RBLib;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;
using System.Collections;
using System.Text;
using System.Security.Cryptography;
using System.IO;
using Zenject;
using Newtonsoft.Json;
using UnityEngine.Networking;
using Vuplex.WebView;
using System.Linq;

public class LoginScreen : MonoBehaviour
{
    [SerializeField]
    private Button btnLogin;
    [SerializeField]
    private Button btnResetPassword;
    [SerializeField]
    private Button btnRegister;
    [SerializeField]
    private Button Twitter, Facebook, Google;
    [SerializeField]
    private GameObject WebviewObj;
    [SerializeField]
    private InputField inputUserID;
    [SerializeField]
    private InputField inputPassword;
    [SerializeField]
    private GameObject loading;
    [SerializeField]
    private Toggle toggleRememberMe;
    [SerializeField]
    private Button showPassword;
    [SerializeField]
    private GameObject imageShow;
    [SerializeField]
    private GameObject imageHide;
    [SerializeField]
    private GameObject resetPWPanel;
    [SerializeField]
    private GameObject groupImage;
    /// <summary>
    /// Found under WebviewObj in Start, including inactive children, so the web view can be hidden
    /// until a social button is pressed.
    /// </summary>
    private CanvasWebViewPrefab canvasWebViewPrefab;
    private GameObject btnCloseWebView;

    /// <summary>
    /// Full redirect URL holding the tokens, set by IsSuccessLogin and parsed by GetInfoFromToken;
    /// it is reset to empty on every check.
    /// </summary>
    private string PageUrl;
    /// <summary>
    /// Read by GetInfoFromToken to decide whether the URL carries the two extra Twitter token
    /// fields.
    /// </summary>
    private bool isTwitterLogin = false;
    /// <summary>
    /// Ensures the LoadProgressChanged handler is attached only once, so repeated social clicks do
    /// not stack handlers that would parse the same URL twice.
    /// </summary>
    private bool isOauthHandlerAdded = false;

    [SerializeField]
    private RawImage WebRenderer;
    [SerializeField]
    private GameObject WebLoadImage;

    [SerializeField]
    private bool isStgBuild;

    private ForgetPasswordScreen forgetPassword;
    private GameObject panelLogin;

    private Image bgGroup;
    private Sprite defaultImgGroup;
    private Sprite defaultImgForgetPW;
    private GameObject forgetPw;

    [Inject]
    private readonly StoreNewStatusRepository m_storeNewStatusRepository;

    [Inject]
    private readonly GarageNewStatusRepository m_garageNewStatusRepository;

    [Inject]
    private readonly MissionNewStatusRepository m_missionNewStatusRepository;

    [Inject]
    private readonly RemoteResourceResolver remoteResourceResolver;

    private void Awake()
    {
        // On the first run, when this key is missing, every saved preference is wiped once and the
        // key is then set so later launches keep their data.
        if (PlayerPrefs.GetInt("Firt", 0) == 0)
        {
            PlayerPrefs.DeleteAll();
            PlayerPrefs.SetInt("Firt", 1);
        }
        // REMEMBER_ME defaults to 1, so with no saved choice the toggle starts on and any stored
        // ID and password are filled in.
        toggleRememberMe.isOn = PlayerPrefs.GetInt("REMEMBER_ME", 1) == 1;
        if (toggleRememberMe.isOn)
        {
            inputUserID.text = PlayerPrefs.GetString("USER_ID", "");
            inputPassword.text = PlayerPrefs.GetString("USER_PASSWORD", "");
        }
        // The first child's Image is the background that Update swaps; its starting sprite is kept
        // as the fallback when no remote title sprite exists.
        bgGroup = transform.GetChild(0).GetComponent<Image>();
        defaultImgGroup = bgGroup.sprite;
    }
    void Start()
    {
        SingletonMonoBehaviour<DownloadImageManager>.Instance.CleanTemp();
        btnLogin.onClick.AddListener(OnClickLogin);
        //Register
        btnRegister.onClick.AddListener(OnRegisterClick);
        btnResetPassword.onClick.AddListener(onClickResetPassword);
        SoundManager.Instance.PlayBackgroundMusic(0);

        canvasWebViewPrefab = WebviewObj.GetComponentInChildren<CanvasWebViewPrefab>(true);

        var fbLink = Config.Domain + $"/api/facebook";
        var twLink = Config.Domain + $"/api/twitter";
        var ggLink = Config.Domain + $"/api/google";
        btnCloseWebView = WebviewObj.GetComponentInChildren<Button>(true).gameObject;
        
        // Facebook and Google clear the Twitter flag so their callback URLs are parsed with the
        // shorter, three-value layout.
        Facebook.onClick.AddListener(() =>
        {
            isTwitterLogin = false;
            OnClickSocial(fbLink).Forget();
        });

        Google.onClick.AddListener(() =>
        {
            isTwitterLogin = false;
            OnClickSocial(ggLink).Forget();
        });

        Twitter.onClick.AddListener(() =>
        {
            OnClickSocial(twLink).Forget();
            isTwitterLogin = true;
        });
        forgetPassword = resetPWPanel.GetComponent<ForgetPasswordScreen>();
        panelLogin = GetComponent<StartScreen>().ReturnLoginPanel();
        // Cleared on each entry so an earlier social sign-up does not leave the Register scene in
        // OAuth mode.
        RuntimeData.isOauthRegister = false;
        if (forgetPassword)
        {
            forgetPw = forgetPassword.gameObject;
            defaultImgForgetPW = forgetPw.GetComponent<Image>().sprite;
        }

        // AutoLogin set to 1 triggers a login with the stored email and password; LoadToTop sets
        // it back to 0 after a successful login.
        if (PlayerPrefs.GetInt("AutoLogin", 0) == 1)
        {
            AutoLoginRegister();
        }
    }
    void Update()
    {
        // Enter does nothing while a popup or the web view is shown; otherwise it submits the
        // reset-password request or the login form, whichever panel is active.
        if (Input.GetKeyDown(KeyCode.Return)
            || Input.GetKeyDown(KeyCode.KeypadEnter))
        {
            if (!UIPopupManager._isShowPopup)
            {
                if (RBLib.GameObjectExtensions.IsActive(WebviewObj))
                {
                    return;
                }
                if (resetPWPanel.IsActive())
                {
                    forgetPassword.OnRequestToken();
                }
                else
                {
                    if (panelLogin.IsActive() && inputUserID.text != null && inputPassword != null)
                    {
                        OnClickLogin();
                    }
                }
            }
        }

        // Runs every frame: black while loading, the reset-password sprite while that panel is
        // open (its own Image hidden to avoid drawing twice), otherwise the remote title sprite or
        // the default one.
        if (loading.activeSelf)
        {
            bgGroup.color = Color.black;
        }
        else if (forgetPw.activeSelf)
        {
            bgGroup.sprite = defaultImgForgetPW;
            bgGroup.color = Color.white;
            forgetPw.GetComponent<Image>().enabled = false;
        }
        else
        {
            bgGroup.sprite = remoteResourceResolver.TitleSprite != null ? remoteResourceResolver.TitleSprite : defaultImgGroup;
            bgGroup.color = Color.white;
            forgetPw.GetComponent<Image>().enabled = true;
            loading.GetComponent<Image>().enabled = true;
        }
    }
    private void OnEnable()
    {
        if(SoundManager.Instance)
        {
            SoundManager.Instance.PlayBackgroundMusic(0);
            SoundManager.Instance.gotSoundAdmin = false;
        }        
    }
    private void OnDisable()
    {
    }
    public void CloseWebView()
    {
        btnCloseWebView.SetActive(false);
        WebviewObj.SetActive(false);
    }
    private void OpenWebView()
    {
        btnCloseWebView.SetActive(true);
        WebviewObj.SetActive(true);
    }

    /// <summary>
    /// Takes the second dot-separated segment of the token, which in a JWT is the payload, turns
    /// base64url into standard base64 and adds padding. For example, a 10-character segment has
    /// length mod 4 equal to 2, so "==" is appended to make 12. The decoded UTF-8 JSON is read into
    /// decodedData and its email field is returned.
    /// </summary>
    private void GetMailFromToken(string EncodedData, out string mail)
    {
        int First = EncodedData.IndexOf(".", StringComparison.Ordinal);
        int Second = EncodedData.IndexOf('.', EncodedData.IndexOf('.') + 1);
        string rs = EncodedData.Substring(First + 1, Second - First - 1);

        rs = rs.Replace('_', '/');
        rs = rs.Replace('-', '+');
        switch (rs.Length % 4)
        {
            case 2: rs += "=="; break;
            case 3: rs += "="; break;
        }
        Debug.Log(rs);
        byte[] data = System.Convert.FromBase64String(rs);

        string result = Encoding.UTF8.GetString(data);
        Debug.Log($"res: " + result);
        decodedData newResult = JsonConvert.DeserializeObject<decodedData>(result);
        mail = newResult.email;
    }
    protected virtual async UniTask GetInfoFromToken()
    {
        // The callback URL is read by position: the value after the first '=' up to the first '&'
        // is the access token, after the second '=' up to the second '&' is the refresh token, and
        // the third value is the new-account flag.
        int fistData = PageUrl.IndexOf("=", StringComparison.Ordinal);
        int second = PageUrl.IndexOf("=", fistData + 1);
        int third = PageUrl.IndexOf("=", second + 1);
        int firstOauth = PageUrl.IndexOf("&", StringComparison.Ordinal);
        int secondOauth = PageUrl.IndexOf("&", firstOauth + 1);

        // If no '&' exists, firstOauth is -1 and the length goes negative, so parsing stops here
        // instead of throwing in Substring.
        if(firstOauth - fistData - 1 < 0)
        {
            return;
        }

        string accessToken = PageUrl.Substring(fistData + 1, firstOauth - fistData - 1);
        string refreshToken = PageUrl.Substring(second + 1, secondOauth - second - 1);
        bool isNewAccount = false;
                
        GetMailFromToken(accessToken, out RuntimeData.OauthMail);
        
        RuntimeData.user = new UserData()
        {
            AccessToken = accessToken,
            RefreshToken = refreshToken
        };

        // Twitter URLs add two values: the flag then ends at the third '&', the fourth value is
        // the Twitter access token, and the fifth runs to the end of the URL as the Twitter
        // refresh token.
        if (isTwitterLogin)
        {
            int fourth = PageUrl.IndexOf("=", third + 1);
            int fifth = PageUrl.IndexOf("=", fourth + 1);
            int thirdOauth = PageUrl.IndexOf("&", secondOauth + 1);
            int fourthOauth = PageUrl.IndexOf("&", thirdOauth + 1);

            string resultIsNewAccount = PageUrl.Substring(third + 1, thirdOauth - third - 1);
            string resultTwtAccessToken = PageUrl.Substring(fourth + 1, fourthOauth - fourth - 1);
            string resultTwtRefreshToken = PageUrl.Substring(fifth + 1, PageUrl.Length - fifth - 1);
            isNewAccount = resultIsNewAccount.Contains("true");

            RuntimeData.user.TwitterAccessToken = $"{resultTwtAccessToken}";
            RuntimeData.user.TwitterRefreshToken = $"{resultTwtRefreshToken}";
        }
        else
        {
            // Without the Twitter fields, the flag is everything after the third '='; any text
            // containing "true" counts as a new account.
            isNewAccount = PageUrl.Substring(third + 1, PageUrl.Length - third - 1).Contains("true");
        }

        // Existing accounts load user info and store lists before TopScene is entered; new
        // accounts go to Register with the OAuth flag set.
        if (!isNewAccount)
        {
            await UniTask.WhenAll(
                User.GetUserInfo(),
                Networking.Api.Store.GetBicycleStoreList(),
                Networking.Api.Store.GetAvatarStoreList(),
                Networking.Api.Store.GetSpecialItemStoreList(),
                Networking.Api.Store.GetHelmetStoreList(),
                Networking.Api.Store.GetSubscriptionPlanList()
                );

            SceneManager.LoadScene("TopScene");
            PlayerPrefs.SetInt("ICON_INDEX", RuntimeData.user.info.iconId);
            PlayerPrefs.SetString("NICKNAME", RuntimeData.user.info.nickname);
        }
        else
        {
            RuntimeData.isOauthRegister = true;
            SceneManager.LoadScene("Register");
        }
    }
    /// <summary>
    /// Succeeds only when the web view's current URL contains the health endpoint with a token
    /// query. It then saves the URL, hides the web view and starts token parsing without waiting
    /// for it.
    /// </summary>
    private bool IsSuccessLogin()
    {
        PageUrl = string.Empty;
        string pageFinish = canvasWebViewPrefab.WebView.Url;
        string rsTitle = Config.Domain + $"/api/health?token=";
        if (pageFinish.Contains(rsTitle))
        {
            PageUrl = canvasWebViewPrefab.WebView.Url;
            CloseWebView();
            GetInfoFromToken().Forget();
            return true;
        }
        return false;
    }
    private void CheckOauthLogin()
    {
        if (isOauthHandlerAdded) return;
        isOauthHandlerAdded = true;
        // Each finished page load is checked, so a redirect that reaches the token URL later in
        // the sign-in flow is caught.
        canvasWebViewPrefab.WebView.LoadProgressChanged += (sender, eventArgs) =>
        {
            switch (eventArgs.Type)
            {
                case ProgressChangeType.Finished:
                    IsSuccessLogin();
                    break;
            }
        };
    }
    /// <summary>
    /// Shows the web view and a loading image, waits for the web view to initialize, loads the
    /// provider URL and waits for the page. If that first page is already the token URL the login
    /// is done; otherwise the progress handler watches later pages.
    /// </summary>
    protected virtual async UniTask OnClickSocial(string url)
    {
        OpenWebView();
        WebLoadImage.SetActive(true);

        await canvasWebViewPrefab.WaitUntilInitialized();

        canvasWebViewPrefab.WebView.LoadUrl(url);
        await canvasWebViewPrefab.WebView.WaitForNextPageLoadToFinish();

        WebLoadImage.SetActive(false);

        if (IsSuccessLogin()) return;
        CheckOauthLogin();
    }
    private void OnClickLogin()
    {
        // Login starts only after the loading overlay has faded in; SendLogin hides it again on
        // any failure.
        StartCoroutine(FadeController.Instance.ScreenFadeIn(loading, 0f, () =>
        {
            SendLogin(inputUserID.text, inputPassword.text).Forget();
        }));
    }
    private void onClickResetPassword()
    {
        StartCoroutine(FadeController.Instance.ScreenTransit(panelLogin, resetPWPanel, true, 0f, true));
    }
    public void AutoLogin()
    {
        SendLogin(PlayerPrefs.GetString("USER_ID", ""), PlayerPrefs.GetString("USER_PASSWORD", "")).Forget();
    }

    /// <summary>
    /// Uses the stored email rather than USER_ID; Start calls this when AutoLogin is 1.
    /// </summary>
    public void AutoLoginRegister()
    {
        SendLogin(PlayerPrefs.GetString("USER_EMAIL", ""), PlayerPrefs.GetString("USER_PASSWORD", "")).Forget();
    }

    public async UniTask SendLogin(string username, string password)
    {
        // Empty input shows a popup and hides the loading overlay without calling the server.
        if (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(password))
        {
            UIPopupManager.CreatePopup<UIPopupBase>(StringManager.MISSING_VALUE, () =>
            {
                Debug.Log("Click button Yes");
            }).SetTitle(StringManager.TITLE_LOGIN_FAIL);
            loading.SetActive(false);
            return;
        }

        var resultLogin = await Auth.Login(new PostLoginRequest.PostObject()
        {
            Email = username,
            Password = password
        });

        if (resultLogin.Item1)
        {
            // A different account than the saved USER_ID clears the three new-status stores before
            // loading, so one user's new markers do not show for another.
            if (username != PlayerPrefs.GetString("USER_ID", ""))
            {
                m_storeNewStatusRepository.DeleteData();
                m_garageNewStatusRepository.DeleteData();
                m_missionNewStatusRepository.DeleteData();
            }

            m_storeNewStatusRepository.Load(RuntimeData.user.info.userId);
            m_garageNewStatusRepository.Load(RuntimeData.user.info.userId);
            m_missionNewStatusRepository.Load(RuntimeData.user.info.userId);

            await UniTask.WhenAll(
                Networking.Api.Store.GetBicycleStoreList(),
                Networking.Api.Store.GetAvatarStoreList(),
                Networking.Api.Store.GetHelmetStoreList(),
                Networking.Api.Store.GetSubscriptionPlanList(),
                User.GetUserInfo()
            );

            Debug.Log("ALLLLLLLLLLLLLLLLLLLLLLLLLLL " + PlayerPrefs.GetString("AvaIconPath", ""));

            RoomManager.QuickConnect("WORLDROOM", null, jp.co.galvivio.Application.RoomManagement.Room.WORLD_ROOM);
            // After registration with a chosen preview image, the image is uploaded as JPG bytes;
            // on success the profile is saved with the new icon URL. The flag is cleared whether
            // or not the upload worked.
            if (PlayerPrefs.GetInt("UpImageRegister", 0) == 1)
            {
                if (remoteResourceResolver.AvatarPreviewIconProperty.Value != null)
                {
                    var bytes = remoteResourceResolver.AvatarPreviewIconProperty.Value.texture.EncodeToJPG();
                    bool rsUpdate = false;

                    rsUpdate = await Auth.FacebookUpload(bytes, $"Test{RuntimeData.user.info.userId}.png");

                    if (rsUpdate)
                    {
                        SaveData(RuntimeData.user.info.iconUrl).Forget();
                        remoteResourceResolver.ApplyPreviewImage();
                    }
                }
                PlayerPrefs.SetInt("UpImageRegister", 0);

                LoadToTop(username, password);
            }
            else
            {
                // Otherwise the server's icon URL is stored as the avatar path and the icon is
                // loaded before leaving the scene.
                Debug.Log("HHHHHHHHHHHHHHHHHHHHHHHHHHHHHHHHHHHHHHHHHHHHHH " + ((RuntimeData.user.info.iconUrl != "").ToString()));
                PlayerPrefs.SetString("AvaIconPath", RuntimeData.user.info.iconUrl);
                await remoteResourceResolver.LoadAvatarIcon();

                LoadToTop(username, password);
            }
        }
        else
        {
            // Failed login clears stored credentials so the form is not refilled with them.
            PlayerPrefs.SetString("USER_ID", "");
            PlayerPrefs.SetString("USER_PASSWORD", "");
            var popup = UIPopupManager.CreatePopup<UIPopupBase>(resultLogin.Item2 ?? "", () =>
            {
                Debug.Log("Click button Yes");
            });
            // When CreatePopup returns null, the existing popup is reused and given this failure
            // message.
            if (popup == null)
            {
                popup = UIPopupManager.FindObjectOfType<UIPopupBase>();
                popup.SetMessage(resultLogin.Item2);
            }
            popup.SetTitle(StringManager.TITLE_LOGIN_FAIL);
            loading.SetActive(false);
        }
    }

    /// <summary>
    /// Sends the full current profile from RuntimeData with only the icon URL replaced; the avatar
    /// path is saved only if the server accepts the update.
    /// </summary>
    public async UniTask SaveData(string url = null)
    {
        if(await User.PutUserInfo(new PutUserInfoRequest.PutObject()
        {
            Nickname = RuntimeData.user.info.nickname,
            Birthday = RuntimeData.user.info.birthDay,
            Weight = RuntimeData.user.info.weight,
            Height = RuntimeData.user.info.height,
            Introduction = RuntimeData.user.info.introduction,
            Gender = RuntimeData.user.info.gender,
            NationalityId = RuntimeData.user.info.nationalityId,
            Title = RuntimeData.user.info.title,
            IconId = RuntimeData.user.info.iconId,
            IconURL = url
        }))
        {
            PlayerPrefs.SetString("AvaIconPath", url);
            Debug.Log("Success to save data!");
        }
        else
        {
            Debug.Log("False to save data!");
        }
    }

    /// <summary>
    /// Downloads the user's icon, writes it as AvatarIcon.jpg in persistent data, replacing any old
    /// file, and saves that path. File errors are logged only, but the scene still changes after
    /// the frame ends; a failed download changes nothing.
    /// </summary>
    private IEnumerator DownloadImage(string usName, string pass)
    {
        UnityWebRequest request = UnityWebRequestTexture.GetTexture(RuntimeData.user.info.iconUrl);
        yield return request.SendWebRequest();
        if (request.result == UnityWebRequest.Result.Success)
        {
            Texture2D downloadedTexture = ((DownloadHandlerTexture)request.downloadHandler).texture;

            string tick = Application.persistentDataPath;
            Debug.Log("Save " + tick);

            try
            {
                if (!System.IO.Directory.Exists(tick))
                {
                    System.IO.Directory.CreateDirectory(tick);
                }

                var bytes = downloadedTexture.EncodeToJPG();
                string pathRoot = Path.Combine(Application.persistentDataPath, $"AvatarIcon.jpg");

                if (File.Exists(pathRoot))
                {
                    File.Delete(pathRoot);
                }

                File.WriteAllBytes(pathRoot, bytes);
                PlayerPrefs.SetString("AvaIconPath", pathRoot);
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);
            }

            yield return new WaitForEndOfFrame();
            LoadToTop(usName, pass);
        }
    }
    private void LoadToTop(string username, string password)
    {
        // LoadScene takes effect on the next frame, so the PlayerPrefs writes below still run. The
        // password is kept only when the remember toggle is on.
        SceneManager.LoadScene("TopScene");
        PlayerPrefs.SetInt("AutoLogin", 0);
        PlayerPrefs.SetInt("ICON_INDEX", RuntimeData.user.info.iconId);
        PlayerPrefs.SetString("NICKNAME", RuntimeData.user.info.nickname);
        PlayerPrefs.SetString("USER_ID", username);
        PlayerPrefs.SetString("USER_PASSWORD", toggleRememberMe.isOn ? password : "");
        PlayerPrefs.SetInt("REMEMBER_ME", toggleRememberMe.isOn ? 1 : 0);
    }

    private void OnRegisterClick()
    {
        StartCoroutine(FadeController.Instance.ScreenFadeIn(loading, 0f, () =>
        {
            SceneManager.LoadScene("Register");
        }));
    }

    /// <summary>
    /// 当用户点击用户密码输入框时触发
    /// </summary>
    public void OnPasswordInputClick()
    {
        // Refills the password from PlayerPrefs when remember-me is saved as on; with no saved
        // choice it counts as on.
        if (PlayerPrefs.GetInt("REMEMBER_ME", 1) == 1)
        {
            inputPassword.text = PlayerPrefs.GetString("USER_PASSWORD", "");
        }
    }

    /// <summary>
    /// 点击眼睛图标的回调函数，用于切换用户密码显示
    /// </summary>
    public void ToggleShowPassword()
    {
        if (inputPassword.contentType == InputField.ContentType.Password)
        {
            inputPassword.contentType = InputField.ContentType.Standard;
            imageHide.SetActive(false);
            imageShow.SetActive(true);
        }
        else
        {
            inputPassword.contentType = InputField.ContentType.Password;
            imageHide.SetActive(true);
            imageShow.SetActive(false);
        }
        // Forces the field to redraw at once so the masked or plain text shows the new content
        // type.
        inputPassword.ForceLabelUpdate();
    }

    #region Private logic
    private async UniTask ClearWebData()
    {
        // The browser process is stopped before web data is cleared, so no running session still
        // holds that data.
        await StandaloneWebView.TerminateBrowserProcess();
        Web.ClearAllData();
    }
    #endregion

    void OnApplicationQuit()
    {
    }
}
