/*
 * Switches among the app's UI screens by fading or toggling their GameObjects, keeps the header
 * bar in step through templateScreen, and writes a room mode number to RoomManager.mode as home
 * and map screens open. Full screens replace the one held in currentScreen, while overlays such as
 * mail, friends or options fade over it without changing currentScreen. The loading panel lives on
 * the home screen. The share-ride and training screens swap only inside the callback of that
 * panel's fade-in. On start it fetches mail, friend requests and missions in the background.
 */
using System;
using UniRx.Async;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ScreenManager : SingletonMonoBehaviour<ScreenManager>
{
    [SerializeField]
    public TemplateScreen templateScreen;

    [SerializeField]
    private GameObject connectDeviceScreen;

    [SerializeField]
    public GameObject connectDevicePopup;

    [SerializeField]
    private GameObject homeScreen;

    [SerializeField]
    private GameObject changePasswordScreen;

    [SerializeField]
    public GameObject playerDetailScreen;

    [SerializeField]
    private GameObject profileScreen;

    [SerializeField]
    private GameObject mailScreen;

    [SerializeField]
    private GameObject friendScreen;

    [SerializeField]
    private GameObject requestFriendScreen;

    [SerializeField]
    private GameObject searchPlayerScreen;

    public GameObject checkDataScreen;

    [SerializeField]
    private GameObject optionScreen;

    [SerializeField]
    public GameObject garageScreen;

    [SerializeField]
    public GameObject missionScreen;

    [SerializeField]
    private GameObject freerideScreen;

    [SerializeField]
    private GameObject sharerideScreen;

    [SerializeField]
    private GameObject raceScreen;

    [SerializeField]
    private GameObject eventScreen;

    [SerializeField]
    private GameObject trainingScreen;

    [SerializeField]
    public GameObject storeScreen;

    [SerializeField]
    private GameObject license;

    [SerializeField]
    private GameObject rankingScreen;

    [SerializeField]
    private GameObject playerRender;

    [SerializeField]
    private GameObject image1;

    [SerializeField]
    private GameObject image2;

    [SerializeField]
    private GameObject image3;

    /// <summary>
    /// Set true only by OpenGarageScreen(true). Every other opener clears it before calling
    /// ShowHidePlayerImage, which reads it to show or hide the three images.
    /// </summary>
    private bool isGarage;

    /// <summary>
    /// The full-size screen now showing, which the connect-device, home and map openers hide or
    /// fade and then replace. It is null until the first such call, hence the ?. uses.
    /// </summary>
    private GameObject currentScreen;

    public MissionScreen MissionScreen
    {
        // GetComponent runs on every read, and the property gives null when the missionScreen
        // field is unassigned.
        get { return missionScreen != null ? missionScreen.GetComponent<MissionScreen>() : null; }
    }

    public StoreScreen StoreScreen
    {
        get { return storeScreen != null ? storeScreen.GetComponent<StoreScreen>() : null; }
    }
    
    /// <summary>
    /// Music only starts in HomeScene, but the HOME header setup and the mail, friend-request and mission
    /// fetches run in any scene.
    /// </summary>
    void Start()
    {
        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "HomeScene")
        {
            OpenHomeScreen(true);
            SoundManager.Instance.StopBackgroundMusic();
            SoundManager.Instance.PlayBackgroundMusic(4);
        }

        templateScreen.SetupScreen(ScreenName.HOME);

        // FindObjectOfType(true) also finds inactive objects, so mail and friend requests load
        // while those screens are hidden; the missions load too, for the home's mission ads.
        // The calls run fire-and-forget.
        FindObjectOfType<MailScreen>(true).GetMail().Forget();

        FindObjectOfType<FriendScreen>(true).UpdateFriendRequest().Forget();

        MissionScreen.UpdateMission().Forget();
        
        DownloadImageManager.Instance.CleanTemp();
    }

    private void ShowHidePlayerImage(bool isShow)
    {
        // The player render follows isShow, but the three images follow isGarage, so callers must
        // set isGarage first. Example: OpenGarageScreen(true) shows the render and all three
        // images, while OpenStoreScreen(true) shows the render and hides the images.
        playerRender.SetActive(isShow);
        image1.SetActive(isGarage);
        image2.SetActive(isGarage);
        image3.SetActive(isGarage);
    }
    
    public void OpenHomeScreen(bool active)
    {
        // Outside HomeScene the method does nothing at all, not even the nickname toggle at its
        // end.
        if (SceneManager.GetActiveScene().name != "HomeScene")
        {
            return;
        }

        if (active)
        {
            isGarage = false;
            ShowHidePlayerImage(false);

            // The transition starts from the old currentScreen before the next line overwrites the
            // field.
            StartCoroutine(FadeController.Instance.ScreenTransit(currentScreen, homeScreen, true));
            currentScreen = homeScreen;
            // Home writes mode 0, and the map openers below write 1, 2, 3, 4 and 6.
            // SearchPlayerScreen reads this value to choose which player model to restore.
            jp.co.galvivio.Application.RoomManagement.RoomManager.mode = 0;
            templateScreen.SetupScreen(ScreenName.HOME);

            // Puts the main camera back in a fixed pose for the home view.
            Camera.main.transform.position = new Vector3(0, 1, -10);
            Camera.main.transform.eulerAngles = Vector3.zero;
        }

        // Runs for both values of active: the nickname is hidden while home opens and shown when
        // active is false.
        templateScreen.ShowNickname(!active);
    }

    public void OpenConnectDeviceScreen(bool active)
    {
        if (active)
        {
            // The old screen is hidden at once rather than faded. connectDeviceScreen becomes
            // currentScreen before its fade-in starts.
            currentScreen?.SetActive(false);
            currentScreen = connectDeviceScreen;
            templateScreen.SetupScreen(ScreenName.CONNECT_DEVICE);
        }

        if (active)
        {
            StartCoroutine(FadeController.Instance.ScreenFadeIn(connectDeviceScreen));
        }
        else
        {
            // Closing fades the screen out but leaves currentScreen pointing at it.
            StartCoroutine(FadeController.Instance.ScreenFadeOut(connectDeviceScreen, true));
        }
    }


    public void OpenConnectDevicePopup(bool active)
    {
        if (active)
        {
            // The popup and the garage pass explicit 0, null and false where the other screens use
            // the defaults.
            StartCoroutine(FadeController.Instance.ScreenFadeIn(connectDevicePopup, 0, null, false));
            isGarage = false;
            ShowHidePlayerImage(true);
        }
        else
        {
            isGarage = false;
            // On close, the player images are hidden before the fade-out starts.
            ShowHidePlayerImage(false);
            StartCoroutine(FadeController.Instance.ScreenFadeOut(connectDevicePopup, true, 0, null, false));
        }
    }

    public void OpenCheckDataScreen(bool active)
    {
        // Does nothing when checkDataScreen is unassigned.
        if (checkDataScreen != null)
        {
            checkDataScreen.SetActive(active);
        }
    }

    public void OpenPlayerDetailScreen(bool active)
    {
        // SetupData runs with true and no other values for both values of active.
        // SearchPlayerScreen.OpenPlayerDetail passes false along with another player's fields.
        playerDetailScreen.GetComponent<PlayerInformationController>().SetupData(true);
        playerDetailScreen.SetActive(active);
        isGarage = false;
        ShowHidePlayerImage(true);
    }

    public void OpenProfileScreen(bool active)
    {
        if (active)
        {
            StartCoroutine(FadeController.Instance.ScreenFadeIn(profileScreen));
        }
        else
        {
            StartCoroutine(FadeController.Instance.ScreenFadeOut(profileScreen, true));
        }
    }

    public void OpenMailboxScreen(bool active)
    {
        if (active)
        {
            StartCoroutine(FadeController.Instance.ScreenFadeIn(mailScreen));
        }
        else
        {
            StartCoroutine(FadeController.Instance.ScreenFadeOut(mailScreen, true));
        }

        // As on the home screen, the nickname is hidden while the mailbox is open and shown again
        // on close.
        templateScreen.ShowNickname(!active);
    }

    public void OpenFriendScreen(bool active)
    {
        if (active)
        {
            StartCoroutine(FadeController.Instance.ScreenFadeIn(friendScreen));
        }
        else
        {
            StartCoroutine(FadeController.Instance.ScreenFadeOut(friendScreen, true));
        }
    }

    public void OpenSearchPlayerScreen(bool active)
    {
        if (active)
        {
            StartCoroutine(FadeController.Instance.ScreenFadeIn(searchPlayerScreen));
        }
        else
        {
            StartCoroutine(FadeController.Instance.ScreenFadeOut(searchPlayerScreen, true));
        }
    }

    public void OpenOptionScreen(bool active)
    {
        if (active)
        {
            StartCoroutine(FadeController.Instance.ScreenFadeIn(optionScreen));
        }
        else
        {
            StartCoroutine(FadeController.Instance.ScreenFadeOut(optionScreen, true));
        }
    }

    public void OpenMissionScreen(bool active)
    {
        // Unity's object test returns early when missionScreen is unassigned or destroyed.
        if (!missionScreen)
            return;
        
        if (active)
        {
            StartCoroutine(FadeController.Instance.ScreenFadeIn(missionScreen));
            isGarage = false;
            ShowHidePlayerImage(true);
        }
        else
        {
            isGarage = false;
            ShowHidePlayerImage(false);
            
            StartCoroutine(FadeController.Instance.ScreenFadeOut(missionScreen, true));
        }
    }

    public void OpenChangePasswordScreen(bool active)
    {
        if (active)
        {
            StartCoroutine(FadeController.Instance.ScreenFadeIn(changePasswordScreen));
        }
        else
        {
            StartCoroutine(FadeController.Instance.ScreenFadeOut(changePasswordScreen, true));
        }
    }

    public void OpenGarageScreen(bool active)
    {
        if (active)
        {
            StartCoroutine(FadeController.Instance.ScreenFadeIn(garageScreen, 0, null, false));
            // The garage is the only screen that sets isGarage, so only it shows the three extra
            // images along with the player render.
            isGarage = true;
            ShowHidePlayerImage(true);
        }
        else
        {
            isGarage = false;
            ShowHidePlayerImage(false);
            StartCoroutine(FadeController.Instance.ScreenFadeOut(garageScreen, true, 0, null, false));
        }
    }

    public void OpenStoreScreen(bool active)
    {
        if (active)
        {
            StartCoroutine(FadeController.Instance.ScreenFadeIn(storeScreen));
            isGarage = false;
            ShowHidePlayerImage(true);
        }
        else
        {
            isGarage = false;
            ShowHidePlayerImage(false);
            StartCoroutine(FadeController.Instance.ScreenFadeOut(storeScreen, true));
        }
    }

    public void OpenRankingScreen(bool active)
    {
        // Toggled directly, with no fade.
        rankingScreen.SetActive(active);
    }
    
    public void OpenDetailShareRide(bool active)
    {
        Debug.Log("-----------" + currentScreen);
        // Only the active case does anything: it hides the garage and the connect-device popup and
        // leaves currentScreen unchanged.
        if (active)
        {
            garageScreen.SetActive(!active);
            connectDevicePopup.SetActive(!active);
            Debug.Log("--------" + currentScreen);
        }
    }

    public void OpenRequestFriendScreen(bool active, bool isRequestToOtherPlayer)
    {
        requestFriendScreen.SetActive(active);
        // Open runs for both values of active, after the screen is toggled.
        requestFriendScreen.GetComponent<RequestFriendScreen>().Open(isRequestToOtherPlayer);
    }
    public void OpenMapFreeRideScreen(bool active)
    {
        // Unlike OpenHomeScreen, this shows the nickname when the map opens and hides it when
        // active is false.
        templateScreen.ShowNickname(active);
        if (active)
        {
            // The previous screen is hidden directly and the free-ride screen is only recorded as
            // current; no fade runs here.
            currentScreen?.SetActive(false);
            currentScreen = freerideScreen;

            jp.co.galvivio.Application.RoomManagement.RoomManager.mode = 1;
            templateScreen.SetupScreen(ScreenName.MAP_FREE_RIDE);
        }
    }

    public void OpenMapShareRideScreen(bool active)
    {
        if (active)
        {
            // The swap runs inside the callback given to the loading panel's fade-in: the old
            // screen fades out, the share-ride screen is activated, and the last step fades
            // loading out again. This path sets mode 6 and leaves the header setup unchanged.
            OpenLoadingScreen(true, () =>
            {
                StartCoroutine(
                    FadeController.Instance.ScreenFadeOut(currentScreen, true));
                sharerideScreen.SetActive(true);
                currentScreen = sharerideScreen;

                jp.co.galvivio.Application.RoomManagement.RoomManager.mode = 6;
                OpenLoadingScreen(false, null);
            });
        }
    }

    public void OpenMapRaceScreen(bool active)
    {
        templateScreen.ShowNickname(active);
        if (active)
        {
            currentScreen?.SetActive(false);
            // The race screen's CanvasGroup is set straight to full opacity, as no fade-in runs on
            // this path.
            raceScreen.GetComponent<CanvasGroup>().alpha = 1;
            currentScreen = raceScreen;

            jp.co.galvivio.Application.RoomManagement.RoomManager.mode = 3;
            templateScreen.SetupScreen(ScreenName.MAP_RACE);
        }
    }

    public void OpenMapEventScreen(bool active)
    {
        templateScreen.ShowNickname(active);
        if (active)
        {
            currentScreen?.SetActive(false);
            // Same steps as the race screen, with mode 2 and the MAP_EVENT header.
            eventScreen.GetComponent<CanvasGroup>().alpha = 1;
            currentScreen = eventScreen;
            jp.co.galvivio.Application.RoomManagement.RoomManager.mode = 2;
            templateScreen.SetupScreen(ScreenName.MAP_EVENT);
        }
    }

    public void OpenMapTrainningScreen(bool active)
    {
        // The nickname toggle and HideTopMenu run even when active is false.
        templateScreen.ShowNickname(active);
        templateScreen.HideTopMenu();
        if (active)
        {
            // The same loading-covered swap as the share-ride screen, but this path also sets mode
            // 4 and the MAP_TRAINNING header.
            OpenLoadingScreen(true, () =>
            {
                StartCoroutine(
                    FadeController.Instance.ScreenFadeOut(currentScreen, true));
                trainingScreen.SetActive(true);
                currentScreen = trainingScreen;

                jp.co.galvivio.Application.RoomManagement.RoomManager.mode = 4;
                templateScreen.SetupScreen(ScreenName.MAP_TRAINNING);
                OpenLoadingScreen(false, null);
            });
        }
    }

    public void OpenLoadingScreen(bool active, Action callback = null)
    {
        // The loading panel belongs to the home screen's HomeScreen component, so every loading
        // call needs homeScreen assigned with that component.
        GameObject loading = homeScreen.GetComponent<HomeScreen>().loading;
        if (active)
        {
            // The callback is handed to the fade coroutine rather than called here.
            StartCoroutine(FadeController.Instance.ScreenFadeIn(loading, 0, callback));
        }
        else
        {
            StartCoroutine(FadeController.Instance.ScreenFadeOut(loading, true, 0, callback));
        }
    }

    public void OpenLicenseScreen(bool active)
    {
        if (active)
        {
            StartCoroutine(FadeController.Instance.ScreenFadeIn(license));
        }
        else
        {
            // The only call that names the second argument, isDestroy, which the other fade-outs
            // pass by position as true.
            StartCoroutine(FadeController.Instance.ScreenFadeOut(license, isDestroy: true));
        }
    }
}
