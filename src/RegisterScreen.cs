/*
 * Drives a multi-step account registration wizard. listScreenNewAccount holds one GameObject per
 * step, and currentScreen indexes the single step that is active. OnNextScreen validates the
 * current step before moving on; the e-mail and token steps hand off to async server checks that
 * advance the wizard themselves when they succeed. OnBackScreen steps back, or returns to the
 * title scene. After the token is verified, the free avatar and bicycle store lists are fetched in
 * the background, and the gender step later passes them to the two chooser screens. On the last
 * step, SendRegister gathers every step's values into one request, posts it, and on success saves
 * login preferences before loading the title scene.
 */
using System;
using System.Collections.Generic;
using System.Net;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UniRx.Async;
using static Networking.Api;
using Networking.v1_0;
using static Networking.v1_0.PostRegisterRequest;
using static Networking.v1_0.StoreInfo.BicycleStoreResponse;
using static Networking.v1_0.StoreInfo.AvatarStoreResponse;
using UnityEngine.Events;

public class RegisterScreen : MonoBehaviour
{
    /// <summary>
    /// One GameObject per wizard step, in ScreenIndex order; the enum values are used directly as
    /// indices into this list, so its order must match them.
    /// </summary>
    [SerializeField] private List<GameObject> listScreenNewAccount;
    [SerializeField] private Button btnRegister;
    [SerializeField] private Button btnBack;
    [SerializeField] private Button btnNext;
    [SerializeField] private Button btnDefault;
    [SerializeField] private Transform parentModel;
    [SerializeField] private GameObject AvatarCam;
    [SerializeField] private GameObject BikeCam;
    /// <summary>
    /// Awake sets this object active only when this is true.
    /// </summary>
    [SerializeField] private bool forMobile;
    /// <summary>
    /// Address accepted by EmailCheck; the token step URL-encodes it and sends it along with the
    /// token.
    /// </summary>
    private string registerMail;


    /// <summary>
    /// Named positions in listScreenNewAccount: 0 is e-mail, 1 token, 2 password, 3 gender, 4
    /// birthday and country, 5 height and weight, 6 nickname and icon, 7 avatar chooser, 8 bicycle
    /// chooser.
    /// </summary>
    private enum ScreenIndex
    {
        NEW_ACCOUNT_0 = 0,
        NEW_ACCOUNT_1 = 1,
        NEW_ACCOUNT_2 = 2,
        NEW_ACCOUNT_3 = 3,
        NEW_ACCOUNT_4 = 4,
        NEW_ACCOUNT_5 = 5,
        NEW_ACCOUNT_6 = 6,
        NEW_ACCOUNT_7 = 7,
        NEW_ACCOUNT_8 = 8
        
    }

    /// <summary>
    /// Index of the step currently shown; starts at 0 unless Awake moves it.
    /// </summary>
    private int currentScreen;               

    /// <summary>
    /// Filled asynchronously by Task2 and Task1 after token verification, then handed to the
    /// chooser screens when leaving step 3.
    /// </summary>
    private Bicycle[] m_bicycleStores;   
    private Avatar[] m_avatarStores;
    /// <summary>
    /// True while an e-mail or token check is in flight, so pressing Next or Enter again returns
    /// early instead of starting a second request; every outcome of those checks clears it.
    /// </summary>
    private bool onCheck;

    void Awake()
    {
        SleepPreventer.AllowSleep();
        gameObject.SetActive(forMobile);
        // OAuth sign-ups skip the e-mail and token steps and open directly at the password step;
        // SendRegister then takes the e-mail from RuntimeData.OauthMail.
        if (RuntimeData.isOauthRegister)
        {
            listScreenNewAccount[currentScreen].SetActive(false);
            currentScreen = (int)ScreenIndex.NEW_ACCOUNT_2;
            listScreenNewAccount[currentScreen].SetActive(true);
        }
    }

    void Start()
    {
        // Clears the saved avatar icon path before a new registration begins.
        PlayerPrefs.SetString("AvaIconPathRes", "");
        btnBack.onClick.AddListener(OnBackScreen);
        btnNext.onClick.AddListener(OnNextScreen);
        btnRegister.onClick.AddListener(OnRegisterClick);
        btnDefault.onClick.AddListener(onDefaultClick);
        ShowModel();
    }

    void Update()
    {
        // Enter acts like the Next button, but not while a popup is open.
        if (Input.GetKeyDown(KeyCode.Return))
        {
            if (!UIPopupManager._isShowPopup)
            {
                OnNextScreen();
            }
        }
    }
    
    /// <summary>
    /// Spawns a blank player model under parentModel and dresses it with the body and bike
    /// materials of avatar asset 12.
    /// </summary>
    public void ShowModel()
    {
        var blankModel = Instantiate(AssetModels.Instance.BlankPlayerModel, parentModel);

        Material body = AssetModels.Instance.GetCharacterAvatarAsset(12).BodyMaterial;

        Material bike = AssetModels.Instance.GetCharacterAvatarAsset(12).BikeMaterial;

        blankModel.GetComponent<CustomPlayer>().SetupPlayer(body, bike, true, false, false);
    }
    
    /// <summary>
    /// On the avatar step asks that screen to apply its default skin with flags (true, false), on
    /// the bicycle step with (false, true), then advances like Next; when step 8 is the last list
    /// entry, advancing from it submits the registration.
    /// </summary>
    private void onDefaultClick()
    {
        if (currentScreen == (int)ScreenIndex.NEW_ACCOUNT_7)
        {
            listScreenNewAccount[(int)ScreenIndex.NEW_ACCOUNT_7].GetComponent<NewAccount4Screen>().setDefaultSkin(true, false);
        }
        if(currentScreen == (int)ScreenIndex.NEW_ACCOUNT_8)
        {
            listScreenNewAccount[(int)ScreenIndex.NEW_ACCOUNT_8].GetComponent<NewAccount4Screen>().setDefaultSkin(false, true);
        }
        OnNextScreen();
    }

    private void OnRegisterClick()
    {
        // Starts the async registration without awaiting it.
        SendRegister().Forget();
    }

    /// <summary>
    /// Reads each step's answers from its component and posts them as one request. The token step
    /// contributes nothing, and the birthday step supplies both the birthday and the country.
    /// </summary>
    private async UniTask SendRegister()
    {
        NewAccount0Screen newAccount0Screen = listScreenNewAccount[(int) ScreenIndex.NEW_ACCOUNT_0]
            .GetComponent<NewAccount0Screen>();

        NewAccount1Screen newAccount1 = listScreenNewAccount[(int) ScreenIndex.NEW_ACCOUNT_2]
            .GetComponent<NewAccount1Screen>();

        NewAccount2_0Screen newAccount2_0Screen = listScreenNewAccount[(int) ScreenIndex.NEW_ACCOUNT_3]
            .GetComponent<NewAccount2_0Screen>();

        NewAccount2Screen newAccount2Screen = listScreenNewAccount[(int) ScreenIndex.NEW_ACCOUNT_4]
            .GetComponent<NewAccount2Screen>();

        NewAccount2_1Screen newAccount2_1Screen = listScreenNewAccount[(int) ScreenIndex.NEW_ACCOUNT_5]
            .GetComponent<NewAccount2_1Screen>();

        NewAccount3Screen newAccount3Screen = listScreenNewAccount[(int) ScreenIndex.NEW_ACCOUNT_6]
            .GetComponent<NewAccount3Screen>();
        NewAccount4Screen newInstallationAvatarScreen = listScreenNewAccount[(int) ScreenIndex.NEW_ACCOUNT_7]
            .GetComponent<NewAccount4Screen>();

        NewAccount4Screen newInstallationBicicleScreen = listScreenNewAccount[(int) ScreenIndex.NEW_ACCOUNT_8]
            .GetComponent<NewAccount4Screen>();

        PostObject RegisterRequestData = new PostObject
        {
            Email = RuntimeData.isOauthRegister? RuntimeData.OauthMail : newAccount0Screen.GetNewEmail(),
            Password = newAccount1.GetNewPassword(),
            Gender = newAccount2_0Screen.GetGender(),
            BirthDay = newAccount2Screen.GetBirthDay(),
            NationalityId = newAccount2Screen.GetCountry(),
            Height = newAccount2_1Screen.GetHeight(),
            Weight = newAccount2_1Screen.GetWeight(),
            Nickname = newAccount3Screen.GetNickName(),
            IconId = newAccount3Screen.GetIcon(),
            IconUrl = newAccount3Screen.GetIconUrl(),
            Introduction = string.Empty,
            TeamId = 0,
            Title = "a",
            AvatarId = newInstallationAvatarScreen.GetStoreId(),
            BicycleID = newInstallationBicicleScreen.GetStoreId(),
            BicycleFrameColor = newInstallationBicicleScreen.GetBikeColor()
        };

        // Item1 reports success; Item2 carries the server message shown when registration fails.
        Tuple<bool, string> regiter = await Auth.Register(RegisterRequestData);
        if (regiter.Item1)
        {
            // REMEMBER_ME is cleared first and set to 1 only once the success popup is confirmed,
            // together with the credentials that allow auto-login on the title scene.
            PlayerPrefs.SetInt("REMEMBER_ME", 0);
            UIPopupManager
                .CreatePopup<UIPopupBase>(StringManager.REGISTER_SUCCESS, () =>
                {
                    PlayerPrefs.SetInt("AutoLogin", 1);
                    PlayerPrefs.SetString("USER_EMAIL", RegisterRequestData.Email);
                    PlayerPrefs.SetString("USER_PASSWORD", newAccount1.GetNewPassword());
                    PlayerPrefs.SetInt("REMEMBER_ME", 1);
                    PlayerPrefs.SetInt("UpImageRegister", newAccount3Screen.IsUploadAvatar ? 1 : 0);
                    SceneManager.LoadScene("TitleScene");
                }).SetTitle(StringManager.TITLE_REGISTER_SUCCESS);
			// Icon index and nickname are stored right away, before the popup is confirmed.
			PlayerPrefs.SetInt("ICON_INDEX", RegisterRequestData.IconId);
            PlayerPrefs.SetString("NICKNAME", RegisterRequestData.Nickname);
        }
        else if (newAccount3Screen.GetNickName().Length > 16)
        {
            // On failure, a nickname longer than 16 characters gets this length message in place
            // of the server's message.
            UIPopupManager.CreatePopup<UIPopupBase>("16文字までに入力してください。", () =>
            {
                Debug.Log("Click button Yes");
            }).SetTitle("ニックネーム入力");
        }
        else
        {
            // Otherwise the server's message is shown, with null turned into an empty string.
            UIPopupManager
                .CreatePopup<UIPopupBase>(regiter.Item2 ?? "", () =>
                {
                    Debug.Log("Click button Yes");
                }).SetTitle(StringManager.TITLE_REGISTER_FAIL);
        }
    }

    /// <summary>
    /// Leaves for the title scene from the first step, or from the password step in an OAuth
    /// sign-up. Otherwise it shows the previous step, restores Next in place of Register, and shows
    /// the Default button and cameras only for steps 7 and 8. In the normal flow, going back from
    /// step 2 lands on the token step.
    /// </summary>
    public void OnBackScreen()
    {
        if (currentScreen == (int)ScreenIndex.NEW_ACCOUNT_0)
        {
            SceneManager.LoadScene("TitleScene");
        }
        else if(RuntimeData.isOauthRegister && currentScreen == (int)ScreenIndex.NEW_ACCOUNT_2)
        {
            SceneManager.LoadScene("TitleScene");
        }
        else
        {
            listScreenNewAccount[currentScreen].SetActive(false);
            currentScreen -= 1;
            listScreenNewAccount[currentScreen].SetActive(true);
            btnRegister.gameObject.SetActive(false);
            btnNext.gameObject.SetActive(true);
            btnDefault.gameObject.SetActive(currentScreen == 7 || currentScreen == 8);

            AvatarCam.SetActive(currentScreen == 7);
            BikeCam.SetActive(currentScreen == 8);
        }
    }
    /// <summary>
    /// A null response from Auth.EmailCheck means the address is accepted: the wizard moves to the
    /// token step and remembers the address. Any other response shows the address-in-use popup.
    /// onCheck is cleared on both paths.
    /// </summary>
    protected virtual async UniTask EmailCheck(string email)
    {
        PostEmailVerifyRequest.PostObject check = new PostEmailVerifyRequest.PostObject
        {
            Email = email
        };

        var message = await Auth.EmailCheck(check);

        if (message == null)
        {
            listScreenNewAccount[currentScreen].SetActive(false);
            currentScreen += 1;
            listScreenNewAccount[currentScreen].SetActive(true);
            onCheck = false;
            registerMail = email;
        }
        else
        {

            UIPopupManager.CreatePopup<UIPopupBase>("入力されたメールアドレスは既に使用されているか存在しません", null).SetTitle(StringManager.TITLE_REGISTER_FAIL);
            onCheck = false;
        }
    }

    /// <summary>
    /// On a verified token, advances to the password step and starts fetching the free store lists
    /// without awaiting them; on failure, shows a popup and stays.
    /// </summary>
    protected virtual async UniTask TokenCheck(string token, string email)
    {
        if (await Auth.TokenCheck(token, email))
        {
            listScreenNewAccount[currentScreen].SetActive(false);
            currentScreen += 1;
            listScreenNewAccount[currentScreen].SetActive(true);
			GetStoreData().Forget();
            onCheck = false;
        }
        else
        {
            UIPopupManager.CreatePopup<UIPopupBase>(StringManager.TOKEN_VERIFY_FAIL, null).SetTitle(StringManager.TOKEN_VERIFY_FAIL);
            onCheck = false;
        }
    }

    /// <summary>
    /// Runs both store requests concurrently and completes when both have finished.
    /// </summary>
    private async UniTask GetStoreData()
    {
        await UniTask.WhenAll(Task1(),Task2());
    }
    
    private async UniTask Task1()
    {
        var tasks = await Store.GetFreeAvatarStoreList();
                m_avatarStores = tasks;
    }
    
    private async UniTask Task2()
    {
        var task2 = await Store.GetFreeBicycleStoreList();
                m_bicycleStores = task2;
    }
    
    /// <summary>
    /// Validates the current step and, if it passes, shows the next one. Steps 0 and 1 return after
    /// starting their async checks, which advance on their own. Invalid input on steps 2, 4 and 6
    /// shows a popup and returns without moving.
    /// </summary>
    public void OnNextScreen()
    {
        // At or past the last list entry, Next submits the registration instead of advancing.
        if (currentScreen >= listScreenNewAccount.Count - 1)
        {
            Debug.Log("AAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAA");
            OnRegisterClick();
            return;
        }

        if (currentScreen == (int)ScreenIndex.NEW_ACCOUNT_0)
        {
            if (onCheck)
            {
                return;
            }

            // Set before validation so repeated presses are ignored; each failed check below
            // clears it again.
            onCheck = true;

            NewAccount0Screen newAccount0Screen =
                listScreenNewAccount[(int) ScreenIndex.NEW_ACCOUNT_0].GetComponent<NewAccount0Screen>();

            if (!newAccount0Screen.CheckField())
            {

                UIPopupManager.CreatePopup<UIPopupBase>(StringManager.MISSING_VALUE, null).SetTitle(StringManager.TITLE_REGISTER_FAIL);
                onCheck = false;
            }
            else if (!newAccount0Screen.CheckInput())
            {
                UIPopupManager.CreatePopup<UIPopupBase>(StringManager.EMAIL_NOT_MATCH, null).SetTitle(StringManager.TITLE_REGISTER_FAIL);
                onCheck = false;
            }
            else if (!newAccount0Screen.CheckMailFormat())
            {
                UIPopupManager.CreatePopup<UIPopupBase>("メールアドレスの形式が正しくありません", null).SetTitle("メールアドレスが無効な形式です。");
                onCheck = false;
            }
            else
            {
                EmailCheck(newAccount0Screen.GetNewEmail()).Forget();
            }
            return;
        }
        else if(currentScreen == (int)ScreenIndex.NEW_ACCOUNT_1)
        {
            if (onCheck)
            {
                return;
            }

            onCheck = true;

            NewAccount0_1Screen newAccount0_1Screen =
                listScreenNewAccount[(int) ScreenIndex.NEW_ACCOUNT_1].GetComponent<NewAccount0_1Screen>();

            if (!newAccount0_1Screen.CheckField())
            {

                UIPopupManager.CreatePopup<UIPopupBase>(StringManager.MISSING_VALUE, null).SetTitle(StringManager.TOKEN_VERIFY_FAIL);
                onCheck = false;
            }
            else
            {
                // The remembered e-mail is URL-encoded before it is sent with the token.
                TokenCheck(newAccount0_1Screen.GetToken(), WebUtility.UrlEncode(registerMail)).Forget();
            }
            return;
        }
        else if (currentScreen == (int)ScreenIndex.NEW_ACCOUNT_2)
        {
            NewAccount1Screen newAccount1Screen =
                listScreenNewAccount[(int) ScreenIndex.NEW_ACCOUNT_2].GetComponent<NewAccount1Screen>();

            if (!newAccount1Screen.CheckField())
            {
                UIPopupManager.CreatePopup<UIPopupBase>(StringManager.MISSING_VALUE, null).SetTitle(StringManager.TITLE_REGISTER_FAIL);
                return;
            }
            else if (!newAccount1Screen.CheckInput())
            {
                UIPopupManager.CreatePopup<UIPopupBase>(StringManager.PASSWORD_NOT_MATCH, null).SetTitle(StringManager.TITLE_REGISTER_FAIL);
                return;
            }
            else if (!newAccount1Screen.ValidatePassword())
            {
                UIPopupManager.CreatePopup<UIPopupBase>(StringManager.PASSWORD_INVALID_FORMAT, null).SetTitle(StringManager.TITLE_REGISTER_FAIL);
                return;
            }
        }
        else if (currentScreen == (int) ScreenIndex.NEW_ACCOUNT_3)
        {
            NewAccount2_0Screen newAccount2_0Screen =
                listScreenNewAccount[(int) ScreenIndex.NEW_ACCOUNT_3].GetComponent<NewAccount2_0Screen>();
            NewAccount4Screen newInstallationAvatarScreen =
                listScreenNewAccount[(int) ScreenIndex.NEW_ACCOUNT_7].GetComponent<NewAccount4Screen>();

            NewAccount4Screen newInstallationBicicleScreen =
                listScreenNewAccount[(int) ScreenIndex.NEW_ACCOUNT_8].GetComponent<NewAccount4Screen>();

			// A gender value of 1 is passed as true to both chooser screens, and the fetched store
			// lists are handed over here, before steps 7 and 8 are shown.
			newInstallationAvatarScreen.SetGender(newAccount2_0Screen.GetGender() == 1);
			newInstallationAvatarScreen.SetAvatarStoreList(m_avatarStores);
			newInstallationBicicleScreen.SetGender(newAccount2_0Screen.GetGender() == 1);
            newInstallationBicicleScreen.SetBicycleStoreList(m_bicycleStores);
        }
        else if (currentScreen == (int)ScreenIndex.NEW_ACCOUNT_4)
        {
            NewAccount2Screen newAccount2Screen =
                listScreenNewAccount[(int) ScreenIndex.NEW_ACCOUNT_4].GetComponent<NewAccount2Screen>();
            // Only a parsed date later than the current local time blocks the step; text that does
            // not parse is let through.
            if (DateTime.TryParse(newAccount2Screen.GetBirthDay(), out DateTime dateValue))
            {
                if (dateValue > DateTime.Now)
                {
                    UIPopupManager.CreatePopup<UIPopupBase>("将来の日付は設定できません", null).SetTitle("登録に失敗しました");
                    return;
                }
            }
        }
        else if(currentScreen == (int)ScreenIndex.NEW_ACCOUNT_6)
        {
            NewAccount3Screen newAccount3Screen =
                listScreenNewAccount[(int) ScreenIndex.NEW_ACCOUNT_6].GetComponent<NewAccount3Screen>();

            if (newAccount3Screen.CheckField() == false)
            {
                UIPopupManager.CreatePopup<UIPopupBase>(StringManager.MISSING_VALUE, null).SetTitle(StringManager.TITLE_REGISTER_FAIL);
                return;
            }
        }

        // Hides the current step and shows the next one.
        listScreenNewAccount[currentScreen].SetActive(false);
        currentScreen += 1;
        listScreenNewAccount[currentScreen].SetActive(true);
        btnDefault.gameObject.SetActive(currentScreen == (int)ScreenIndex.NEW_ACCOUNT_7 || currentScreen == (int)ScreenIndex.NEW_ACCOUNT_8);

        AvatarCam.SetActive(currentScreen == (int)ScreenIndex.NEW_ACCOUNT_7);
        BikeCam.SetActive(currentScreen == (int)ScreenIndex.NEW_ACCOUNT_8);

        // The bicycle step shows Register in place of Next.
        if (currentScreen == (int) ScreenIndex.NEW_ACCOUNT_8)
        {
            btnRegister.gameObject.SetActive(true);
            btnNext.gameObject.SetActive(false);
        }
        else
        {
            btnRegister.gameObject.SetActive(false);
            btnNext.gameObject.SetActive(true);
        }
    }
}
