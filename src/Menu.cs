/*
 * Handles the in-game menu: toggling the menu panel, opening other screens through ScreenManager,
 * and ending or leaving a session. During event races, a tap outside UI shows the end button for 5
 * seconds. EndGame picks between ShowQuickLeave, which sends FINISH or shows a result canvas, and
 * InstanceLeave, which disconnects and loads another scene, by user type and RoomManager.mode.
 */
using jp.co.galvivio.Application.RoomManagement;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UniRx.Async;

public class Menu : MonoBehaviour
{
    [SerializeField] GameObject menu;
    [SerializeField] GameObject BtnEnd;
    [SerializeField] GameObject BtnQuit;
    [SerializeField] GameObject popupEnd;
    [SerializeField] GameObject popupQuit;
    [SerializeField] GameObject missionBadge;
    [SerializeField] ResultScreen canvasTraining;
    [SerializeField] ResultScreen canvasShareRide;

    /// <summary>
    /// Set in OnEnable from RoomManager.mode; true only for EventRaceS and EventRaceM.
    /// </summary>
    private bool isEventRace = false;
    /// <summary>
    /// Blocks a second ShowEndGame while the end button is already shown.
    /// </summary>
    private bool isShowEnd = false;
    /// <summary>
    /// Set when the quit popup opens; Update then ignores taps while that popup is active.
    /// </summary>
    private bool isShowQuit = false;
    /// <summary>
    /// Read in showConfirmEnd: when set, the last player in a shared ride gets the confirmation
    /// popup instead of ending immediately.
    /// </summary>
    public bool isDone = false;

    // Start is called before the first frame update
    void Start()
    {
    }

    private void OnEnable()
    {
        isEventRace = RoomManager.mode == RoomConfig.ModeRace.EventRaceS || RoomManager.mode == RoomConfig.ModeRace.EventRaceM;
    }

    // Update is called once per frame
    void Update()
    {
        // Only event races react to taps. These checks keep one end-button timer running at a time
        // and ignore taps while the quit popup is open.
        if (!isEventRace)
            return;
        if (isShowEnd)
            return;
        if (isShowQuit && popupQuit.activeSelf)
            return;

        // The UI check stops taps on buttons from also showing the end button.
        if (Input.GetMouseButtonDown(0) && !isMouseOverUI())
        {
            StartCoroutine(ShowEndGame());
            isShowEnd = true;
        }
    }

    /// <summary>
    /// Shows the end button for 5 seconds, then hides it and clears isShowEnd so the next tap can
    /// show it again.
    /// </summary>
    System.Collections.IEnumerator ShowEndGame()
    {
        BtnEnd.SetActive(true);
        yield return new WaitForSeconds(5f);
        BtnEnd.SetActive(false);
        isShowEnd = false;
    }

    /// <summary>
    /// Hides this object's first child, in event races only.
    /// </summary>
    public void HideMenuBtn()
    {
        if (isEventRace)
            gameObject.transform.GetChild(0).gameObject.SetActive(false);
    }

    bool isMouseOverUI()
    {
        return EventSystem.current.IsPointerOverGameObject();
    }

    /// <summary>
    /// Toggles the panel; each Open method below closes it first and asks ScreenManager to open its
    /// screen.
    /// </summary>
    public void OpenMenu()
    {
        menu.SetActive(!menu.activeSelf);
    }

    public void OpenCheckDataScreen()
    {
        menu.SetActive(false);
        ScreenManager.Instance.OpenCheckDataScreen(true);
    }

    public void OpenPlayerDetailScreen()
    {
        menu.SetActive(false);
        ScreenManager.Instance.OpenPlayerDetailScreen(true);
    }

    public void OpenProfileScreen()
    {
        menu.SetActive(false);
        ScreenManager.Instance.OpenProfileScreen(true);
    }

    public void OpenFriendScreen()
    {
        menu.SetActive(false);
        ScreenManager.Instance.OpenFriendScreen(true);
    }

    public void OpenSearchPlayerScreen()
    {
        menu.SetActive(false);
        ScreenManager.Instance.OpenSearchPlayerScreen(true);
    }

    public void OpenSettingDeviceScreen()
    {
        menu.SetActive(false);
        ScreenManager.Instance.OpenConnectDevicePopup(true);
    }

    public void OpenOptionScreen()
    {
        menu.SetActive(false);
        ScreenManager.Instance.OpenOptionScreen(true);
    }

    public void OpenMailScreen()
    {
        menu.SetActive(false);
        ScreenManager.Instance.OpenMailboxScreen(true);
    }

    public void OpenMissionScreen()
    {
        menu.SetActive(false);
        ScreenManager.Instance.OpenMissionScreen(true);
    }

    public void OpenChangePasswordScreen()
    {
        menu.SetActive(false);
        ScreenManager.Instance.OpenChangePasswordScreen(true);
    }

    public void OpenGarageScreen()
    {
        menu.SetActive(false);
        ScreenManager.Instance.OpenGarageScreen(true);
    }

    /// <summary>
    /// Disables the home button on any TemplateScreen found. For user type 0, LiveStreamM leaves at
    /// once and every other mode goes through ShowQuickLeave, after which BLEManager.StopInBikeDoor
    /// is called. Any other user type leaves at once.
    /// </summary>
    public void EndGame()
    {
        var screen = FindObjectOfType<TemplateScreen>();
        if (screen != null)
        {
            screen.btnHome.interactable = false;
        }

        if (RuntimeData.user.type == 0)
        {
            switch (RoomManager.mode)
            {
                case RoomConfig.ModeRace.EventRaceS:
                case RoomConfig.ModeRace.EventRaceM:
                case RoomConfig.ModeRace.ShareRideM:
                    ShowQuickLeave();
                    break;

                //LiveStream from app -- disable leave
                case RoomConfig.ModeRace.LiveStreamM:
                    InstanceLeave();
                    break;

                default:
                    ShowQuickLeave();
                    break;
            }

            BLEManager.Instance.StopInBikeDoor();
        }
        else
        {
            InstanceLeave();
        }
    }

    public void QuitGame()
    {
        Application.Quit();
    }

    /// <summary>
    /// With no local biker it only stops the music. While racing it sends FINISH to the room.
    /// Otherwise ShareRideM and Training show their result canvas, and other modes do nothing more.
    /// </summary>
    void ShowQuickLeave()
    {
        SoundManager.Instance.StopBicycleRunMusic();
        if (PlayerManager.Instance.LocalBiker != null)
        {
            if (GameController.Instance.IsRacing)
            {
                RoomManager.Instance.GameRoom.Send(RoomConfig.SyncMessage.FINISH.ToString(), new EventFinishMatchingMsg(), null);
            }
            else
            {
                if (RoomManager.mode == RoomConfig.ModeRace.ShareRideM)
                {
                    canvasShareRide.ShowResult().Forget();
                }

                if (RoomManager.mode == RoomConfig.ModeRace.Training)
                {
                    canvasTraining.ShowResult().Forget();
                }
            }
        }
    }

    /// <summary>
    /// Static, needing no Menu instance. It disconnects and clears player data before loading
    /// LiveStreamScene for LiveStreamS and HomeScene for every other mode.
    /// </summary>
    public static void InstanceLeave()
    {
        SoundManager.Instance.StopBicycleRunMusic();

        RoomManager.Disconnect();
        PlayerManager.Instance.ClearData();

        // demo live stream
        if (RoomManager.mode == RoomConfig.ModeRace.LiveStreamS)
        {
            SceneManager.LoadScene("LiveStreamScene");
        }
        else
        {
            SceneManager.LoadScene("HomeScene");
        }
    }

    /// <summary>
    /// In ShareRideM, the last player with isDone unset ends immediately; every other case fades in
    /// the end confirmation popup.
    /// </summary>
    public void showConfirmEnd()
    {
        if (RoomManager.mode == RoomConfig.ModeRace.ShareRideM)
        {
            // move on screen look better
            if (PlayerManager.Instance.IsLastPlayer() && !isDone)
            {
                EndGame();
            }
            else
            {
                StartCoroutine(FadeController.Instance.ScreenFadeIn(popupEnd, 0f, null, true));
            }
        }
        else
        {
            StartCoroutine(FadeController.Instance.ScreenFadeIn(popupEnd, 0f, null, true));
        }
    }

    /// <summary>
    /// Sets isShowQuit so Update stops showing the end button while the quit popup is open.
    /// </summary>
    public void showConfirmQuit()
    {
        StartCoroutine(FadeController.Instance.ScreenFadeIn(popupQuit, 0f, null, true));
        isShowQuit = true;
    }
}
