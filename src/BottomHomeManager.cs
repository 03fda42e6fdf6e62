/*
 * Runs a bottom tab bar. Each tab button recolors the bar, starts a FadeController cross-fade from
 * the screen currently shown to its target, and stores that target in activeScreen so the next tab
 * knows what to fade out. Every tab except home needs a ScreenManager found in the scene; without
 * one, only the home tab is wired. Each handler calls HideAllBottom first, which turns on the blur
 * overlay and resets every item to the unselected color before the pressed item is tinted. The
 * home tab fades out both the active screen and the blur and brings back main.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class BottomHomeManager : MonoBehaviour
{
    ScreenManager _screenManager;
    [SerializeField] RectTransform bottom;

    [SerializeField] Button btnHome;
    [SerializeField] HomeButtomItem itemHome;

    [SerializeField] Button btnPlayer;
    [SerializeField] HomeButtomItem itemPlayer;

    [SerializeField] Button btnMission;
    [SerializeField] HomeButtomItem itemMission;

    [SerializeField] Button btnDeviceSetting;
    [SerializeField] HomeButtomItem itemDeviceSetting;

    [SerializeField] Button btnStore;
    [SerializeField] HomeButtomItem itemStore;

    [SerializeField] Button btnGarage;
    [SerializeField] HomeButtomItem itemGarage;

    [SerializeField] GameObject main;
    [SerializeField] GameObject Blur;

    /// <summary>
    /// The screen currently shown and used as the fade-out source. OnEnable resets it to main.
    /// </summary>
    [SerializeField] GameObject activeScreen;

    [SerializeField] GameObject playerRender;
    [SerializeField] GameObject image1;
    [SerializeField] GameObject image2;
    [SerializeField] GameObject image3;

    [SerializeField] Color notChoose;
    [SerializeField] Color choose;

    [SerializeField] RectTransform[] listImages;

    /// <summary>
    /// When true, the next garage tab press moves every rect in listImages up by 50 units and
    /// clears the flag, so the shift happens once each time the flag is set.
    /// </summary>
    public bool isChange;

    /// <summary>
    /// ShowPlayerRender reads this after its delay, so the garage-only images follow whichever tab
    /// was pressed last, not the one that started the coroutine.
    /// </summary>
    bool isGarage = false;

    void Start()
    {
        _screenManager = FindObjectOfType<ScreenManager>();

        if (_screenManager)
        {
            // Listeners run later than Start, so the item fields reassigned from GetComponent
            // after each registration are already set when a click fires.
            btnPlayer.onClick.AddListener(() =>
            {
                HideAllBottom();
                itemPlayer.SetColor(choose);
                StartCoroutine(FadeController.Instance.ScreenTransit(
                    activeScreen,
                    _screenManager.playerDetailScreen,
                    true, 0.0f));
                // Only the player tab also asks ScreenManager to open its screen, in addition to
                // the shared fade.
                _screenManager.OpenPlayerDetailScreen(true);
                activeScreen = _screenManager.playerDetailScreen;
                isGarage = false;
                ShowHidePlayerImage(true);
            });
            itemPlayer = btnPlayer.GetComponent<HomeButtomItem>();

            btnMission.onClick.AddListener(() =>
            {
                HideAllBottom();
                itemMission.SetColor(choose);
                StartCoroutine(FadeController.Instance.ScreenTransit(
                    activeScreen,
                    _screenManager.missionScreen,
                    true, 0.0f));
                activeScreen = _screenManager.missionScreen;
                isGarage = false;
                ShowHidePlayerImage(true);
            });
            itemMission = btnMission.GetComponent<HomeButtomItem>();

            btnDeviceSetting.onClick.AddListener(() =>
            {
                HideAllBottom();
                itemDeviceSetting.SetColor(choose);
                StartCoroutine(FadeController.Instance.ScreenTransit(
                    activeScreen,
                    _screenManager.connectDevicePopup,
                    true, 0.0f));
                activeScreen = _screenManager.connectDevicePopup;
                isGarage = false;
                ShowHidePlayerImage(true);
            });
            itemDeviceSetting = btnDeviceSetting.GetComponent<HomeButtomItem>();

            btnStore.onClick.AddListener(() =>
            {
                HideAllBottom();
                itemStore.SetColor(choose);
                StartCoroutine(FadeController.Instance.ScreenTransit(
                    activeScreen,
                    _screenManager.storeScreen,
                    true, 0.0f));
                activeScreen = _screenManager.storeScreen;
                isGarage = false;
                ShowHidePlayerImage(true);
            });
            itemStore = btnStore.GetComponent<HomeButtomItem>();

            btnGarage.onClick.AddListener(() =>
            {
                HideAllBottom();
                itemGarage.SetColor(choose);
                StartCoroutine(FadeController.Instance.ScreenTransit(
                    activeScreen,
                    _screenManager.garageScreen,
                    true, 0.0f));
                activeScreen = _screenManager.garageScreen;
                isGarage = true;
                ShowHidePlayerImage(true);
                // Example: an image at anchoredPosition (0, -20) moves to (0, 30) on the first
                // garage press after isChange is set, and stays there on later presses.
                if (isChange)
                {
                    isChange = false;
                    foreach (RectTransform item in listImages)
                    {
                        item.anchoredPosition += new Vector2(0.0f, 50.0f);
                    }
                }
            });
            itemGarage = btnGarage.GetComponent<HomeButtomItem>();
        }

        btnHome.onClick.AddListener(() =>
        {
            // Pressing home while main is already visible returns at once, so main is not faded
            // against itself and the blur is not restarted.
            if(main.activeSelf)
                return;
            isGarage = false;
            ShowHidePlayerImage(false);
            HideAllBottom();
            itemHome.SetColor(choose);
            StartCoroutine(FadeController.Instance.ScreenTransit(
                new GameObject[] { activeScreen, Blur },
                new GameObject[] { main }, 
                true, 0.0f));
            activeScreen = main;
        });
        // Like the other tabs, the home item is taken from the button itself and replaces the
        // serialized reference.
        itemHome = btnHome.GetComponent<HomeButtomItem>();
    }

    void ShowHidePlayerImage(bool isShow)
    {
        StartCoroutine(ShowPlayerRender(isShow));
    }

    IEnumerator ShowPlayerRender(bool isShow)
    {
        // The short wait delays the render and image toggles until after the transition coroutine
        // has started.
        yield return new WaitForSeconds(0.05f);
        playerRender.SetActive(isShow);
        image1.SetActive(isGarage);
        image2.SetActive(isGarage);
        image3.SetActive(isGarage);
    }

    /// <summary>
    /// Simulates a mission tab click so the usual recolor and fade run, then asks MissionScreen to
    /// jump to missionId. It relies on the ScreenManager found in Start.
    /// </summary>
    public void OpenMission(int missionId)
    {
        btnMission.onClick?.Invoke();
        _screenManager.missionScreen.GetComponent<MissionScreen>().TransitToMission(missionId);
    }

    void OnEnable()
    {
        activeScreen = main;
    }

    void HideAllBottom()
    {
        // The blur fades in only when it is off, so switching between tabs does not restart its
        // fade.
        if (!Blur.activeSelf)
            StartCoroutine(FadeController.Instance.ScreenFadeIn(Blur, 0.0f));

        itemHome.SetColor(notChoose);
        itemPlayer.SetColor(notChoose);
        itemMission.SetColor(notChoose);
        itemDeviceSetting.SetColor(notChoose);
        itemStore.SetColor(notChoose);
        itemGarage.SetColor(notChoose);
    }
}
