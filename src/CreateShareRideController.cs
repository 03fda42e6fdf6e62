/*
 * Drives a panel for creating or editing a share ride. Start wires the fixed buttons, and
 * ShowPanelCreateSR or ShowPanelEditSR sets the isCreateSR mode flag and rebinds btnCreateCourse.
 * On click, CheckCourseDateExprice first checks the chosen start date against the selected
 * course's open period, then runs CreateNewSRCourse or EditSRCourse. Both flows validate the
 * settings form with CheckCreateSuccess, upload the thumbnail and build a request from the
 * settings and course-select controllers. They send it through the share ride API and close the
 * panel with HidePanelCreateSR. Three comparers at the top order ShareRideCourse items by title,
 * video time or start time, in the direction set by their up flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Networking;
using Newtonsoft.Json;
using RBLib;
using UniRx.Async;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static Networking.Api.ShareRide;
using static Networking.Api.User;
using static Networking.Api.VoiceChat;
using static Networking.Api.Courses;
using static PostCreateShareRideRequest;

/// <summary>
/// Orders by title using the string's CompareTo; when up is false the operands are swapped, which
/// reverses the order. If either item is null the pair counts as equal.
/// </summary>
public class SortShareName : IComparer<ShareRideCourse>
{
    public bool up = true;

    public int Compare(ShareRideCourse x, ShareRideCourse y)
    {
        if (x == null || y == null)
        {
            return 0;
        }

        return up ? x.title.CompareTo(y.title) : y.title.CompareTo(x.title);
    }
}

/// <summary>
/// Orders by course.videoTime, ascending when up is true and descending when false; a null item
/// compares as equal.
/// </summary>
public class SortShareTime : IComparer<ShareRideCourse>
{
    public bool up = true;

    public int Compare(ShareRideCourse x, ShareRideCourse y)
    {
        if (x == null || y == null)
        {
            return 0;
        }

        return up ? x.course.videoTime.CompareTo(y.course.videoTime) : y.course.videoTime.CompareTo(x.course.videoTime);
    }
}

/// <summary>
/// Orders by startAt, ascending when up is true and descending when false; a null item compares as
/// equal.
/// </summary>
public class SortShareStartTime : IComparer<ShareRideCourse>
{
    public bool up = true;

    public int Compare(ShareRideCourse x, ShareRideCourse y)
    {
        if (x == null || y == null)
        {
            return 0;
        }

        return up ? x.startAt.CompareTo(y.startAt) : y.startAt.CompareTo(x.startAt);
    }
}

/// <summary>
/// Keeps the panel mode and the last joined-player count between calls; the three sub-screens are
/// swapped by fades rather than scene loads.
/// </summary>
public class CreateShareRideController : MonoBehaviour
{
    [SerializeField]
    private GameObject mainPanel;

    [SerializeField]
    private GameObject PopupNotify;

    [SerializeField]
    private SRCourseSelectController _srCourseSelectController;

    [SerializeField]
    private SRCourseSettingController _srCourseSettingController;

    [SerializeField]
    private Button btnBack;

    [SerializeField]
    private Button btnBackEdit;

    [SerializeField]
    private Button btnClosePopupNotify;

    [SerializeField]
    private Button btnCreateCourse;

    [SerializeField]
    public GameObject beforeScene;

    [SerializeField]
    private MapFreeRideScreen listSRController;

    [SerializeField]
    private Button btnShowMenuSetting;

    /// <summary>
    /// Set to true by ShowPanelCreateSR and false by ShowPanelEditSR. The back, back-edit and
    /// delete handlers read it at click time, so they follow whichever panel was shown last.
    /// </summary>
    private bool isCreateSR;

    [SerializeField]
    private Button btnDeleteSrRegister;

    /// <summary>
    /// Written only by GetJoinedPlayer, so EditSRCourse must await that call before comparing the
    /// new maximum against it.
    /// </summary>
    private int numberJoinedPlayer;

    // Start is called before the first frame update
    private void Start()
    {
        // These listeners are added once. btnCreateCourse is not wired here because its handler
        // depends on the mode and is replaced each time a panel is shown.
        btnShowMenuSetting.onClick.AddListener(ShowMenuSetting);
        btnDeleteSrRegister.onClick.AddListener(OnDeleteRegisterSR);

        btnClosePopupNotify.onClick.AddListener(ClosePopupNotify);
        // In create mode, back returns to the settings page while a map change is in progress and
        // otherwise closes the panel. In edit mode it always returns to the settings page.
        // IsChangeMap is cleared afterwards, so the next press starts without a pending map
        // change.
        btnBack.onClick.AddListener(() =>
        {
            if (isCreateSR)
            {
                if (_srCourseSettingController.IsChangeMap) GotoSelectCoursePage(false);
                else HidePanelCreateSR();
            }
            else
            {
                GotoSelectCoursePage(false);
            }

            _srCourseSettingController.IsChangeMap = false;
        });

        // Both branches close the panel; only edit mode also reactivates beforeScene.
        btnBackEdit.onClick.AddListener(() =>
        {
            if (!isCreateSR)
            {
                HidePanelCreateSR();
                beforeScene.SetActive(true);
            }
            else
            {
                HidePanelCreateSR();
            }
        });

        _srCourseSettingController.OnClickReSelectCourse += () => { GotoSelectCoursePage(true); };
    }

    /// <summary>
    /// Closes the panel only in edit mode; a create panel stays open.
    /// </summary>
    public void HideMenuEditWhenTimeoutCourse()
    {
        if (!isCreateSR) HidePanelCreateSR();
    }

    /// <summary>
    /// Both modes show the same delete confirmation with the title taken from the form. In create
    /// mode, confirming sends no delete request; it only clears the form, shows the notify popup
    /// and fades the panel out. In edit mode it also fires DeleteSR. If a JoinShareRideController
    /// reports a joined ride, it then leaves that lobby.
    /// </summary>
    public void OnDeleteRegisterSR()
    {
        if (isCreateSR)
        {
            var a = UIPopupManager.CreatePopupByName<UIPopupDeleteSR>("PopupDelete", "作成済みのシェアライドを削除します", () =>
            {
                _srCourseSettingController.CleanField();
                PopupNotify.SetActive(true);
                btnClosePopupNotify.SetActive(true);
                StartCoroutine(FadeController.Instance.ScreenFadeOut(mainPanel));
            });
            a.SetTitle("確認");
            a.SetNameCourse(_srCourseSettingController.GetTitle());
        }
        else
        {
            var a = UIPopupManager.CreatePopupByName<UIPopupDeleteSR>("PopupDelete", "作成済みのシェアライドを削除します", () =>
            {
                _srCourseSettingController.CleanField();
                // Forget starts the request and returns at once, so the notify popup appears
                // before the server answers; the delete result is not checked here.
                DeleteSR().Forget();
                PopupNotify.SetActive(true);
                btnClosePopupNotify.SetActive(true);
                // FindObjectOfType returns null when no such component is active in the scene,
                // hence the null check before asking whether a ride is joined.
                var controller = FindObjectOfType<JoinShareRideController>();
                if (controller != null)
                    if (controller.CheckJoinSR())
                        controller.LeaveLobby();
            });
            a.SetTitle("確認");
            a.SetNameCourse(_srCourseSettingController.GetTitle());
        }
    }

    /// <summary>
    /// In edit mode this is what fades the panel out after a delete, because that confirmation
    /// branch does not fade mainPanel itself.
    /// </summary>
    private void ClosePopupNotify()
    {
        PopupNotify.SetActive(false);
        btnClosePopupNotify.SetActive(false);
        StartCoroutine(FadeController.Instance.ScreenFadeOut(mainPanel));
    }

    /// <summary>
    /// True shows the course-select page and hides the settings page; false does the reverse. Both
    /// fades run as separate coroutines started together.
    /// </summary>
    private void GotoSelectCoursePage(bool isFirst)
    {
        if (isFirst)
        {
            StartCoroutine(FadeController.Instance.ScreenFadeIn(_srCourseSelectController.gameObject));
            StartCoroutine(FadeController.Instance.ScreenFadeOut(_srCourseSettingController.gameObject));
        }
        else
        {
            StartCoroutine(FadeController.Instance.ScreenFadeIn(_srCourseSettingController.gameObject));
            StartCoroutine(FadeController.Instance.ScreenFadeOut(_srCourseSelectController.gameObject));
        }
    }

    private void ShowMenuSetting()
    {
        _srCourseSettingController.IsChangeMap = false;
        _srCourseSettingController.DisableWarning();
        StartCoroutine(FadeController.Instance.ScreenTransit(_srCourseSelectController.gameObject,
            _srCourseSettingController.gameObject));
    }

    /// <summary>
    /// All six checks run even after one fails, instead of stopping at the first. FieldCheck and
    /// ThumbnailToBigCheck signal a problem by returning true; the other four signal it by
    /// returning false. Any failure shows a single error popup.
    /// </summary>
    private bool CheckCreateSuccess()
    {
        var resultCheck = true;
        _srCourseSettingController.DisableWarning();
        if (_srCourseSettingController.FieldCheck()) resultCheck = false;
        if (!_srCourseSettingController.MinMaxJoinCheck()) resultCheck = false;
        if (!_srCourseSettingController.MinMaxTextCheck()) resultCheck = false;
        if (!_srCourseSettingController.StartTimeCheck()) resultCheck = false;
        if (!_srCourseSettingController.StartTimeMinuteCheck()) resultCheck = false;
        if (_srCourseSettingController.ThumbnailToBigCheck()) resultCheck = false;

        if (!resultCheck)
        {
            UIPopupManager.CreatePopup<UIPopupBase>("シェアライドを作成に失敗しました。", null).SetTitle("入力エラー");
            return false;
        }

        return true;
    }

    /// <summary>
    /// Every early return re-enables btnCreateCourse, which the click handler disabled before
    /// calling. After a completed edit the button stays disabled until ShowPanelEditSR runs again.
    /// </summary>
    private async UniTask EditSRCourse(Action OnEditComplete = null)
    {
        if (!CheckCreateSuccess())
        {
            btnCreateCourse.interactable = true;
            return;
        }

        // Keeps the hosted ride's current course unless the select page returns an id other than
        // -1.
        var newCourseId = RuntimeData.hostedShareRide.course.id;
        if (_srCourseSelectController.GetCourseId() != -1)
            newCourseId = _srCourseSelectController.GetCourseId();
        var maxPlayer = _srCourseSettingController.GetMaxParticipant();
        // Example: with 5 players joined, a new maximum of 4 is rejected, while 5 or more passes.
        await GetJoinedPlayer(RuntimeData.hostedShareRide.id);
        if (maxPlayer < numberJoinedPlayer)
        {
            UIPopupManager.CreatePopup<UIPopupBase>("参加上限人数を予約数以下に変更することはできません", null).SetTitle("エラー");
            btnCreateCourse.interactable = true;
            return;
        }

        // The upload is awaited before GetThumbnailUrl is read. When that URL is null or empty,
        // the selected course's own thumbnail is sent instead.
        await _srCourseSettingController.UploadShareRideThumbnail();
        var rankConfig = _srCourseSettingController.GetRankConfig();
        var thumbnailUrl = (string.IsNullOrEmpty(_srCourseSettingController.GetThumbnailUrl()))
            ? _srCourseSelectController.GetCourseThumbnail()
            : _srCourseSettingController.GetThumbnailUrl();
        // The optional bonus fields start as null and are filled below only from nonzero rank
        // settings, so a zero setting is sent as null rather than 0.
        var putData = new PutUpdateShareRideRequest.PutObject
        {
            Title = _srCourseSettingController.GetTitle(),
            Description = _srCourseSettingController.GetDescription(),
            StartAt = _srCourseSettingController.GetStartDate(),
            MaxPlayer = _srCourseSettingController.GetMaxParticipant(),
            MinPlayer = _srCourseSettingController.GetMinParticipant(),
            IsActiveVoiceChat = _srCourseSettingController.GetVoiceChatStt(),
            ThumbnailUrl = thumbnailUrl,
            CourseId = newCourseId,
            IsBonusScoreByPosition = rankConfig.isBonusScoreByPosition,
            TargetTime = null,
            ScoreBonusOnTargetTime = null,
            ScoreBonusOnFinish = null
        };

        if (rankConfig.scoreBonusOnFinish != 0)
            putData.ScoreBonusOnFinish = rankConfig.scoreBonusOnFinish;

        // The target-time bonus travels only with a target time. With targetTime 0 and a bonus of
        // 10, both fields stay null; with a nonzero targetTime, both are sent.
        if (rankConfig.targetTime != 0)
        {
            putData.TargetTime = rankConfig.targetTime;
            putData.ScoreBonusOnTargetTime = rankConfig.scoreBonusOnTargetTime;
        }

        // Success and failure each show a popup, and the panel closes either way.
        if (await UpdateShareRide(putData, RuntimeData.hostedShareRide.id))
            UIPopupManager.CreatePopup<UIPopupBase>("シェアライドを編集に成功しました。", null).SetTitle("シェアライド");
        else
            UIPopupManager.CreatePopup<UIPopupBase>("シェアライドを編集に失敗しました。", null).SetTitle("シェアライド");


        HidePanelCreateSR();
        beforeScene.SetActive(true);

        // The list is refreshed before OnEditComplete runs, so the callback sees the reloaded
        // share ride and course data.
        await listSRController.GetShareRideInfos();
        await listSRController.ReloadCourseInfo();


        OnEditComplete?.Invoke();
    }

    /// <summary>
    /// Uses the same validation and optional bonus rules as EditSRCourse but posts a new ride with
    /// the selected course id. On success it reloads user info, updates the list UI and registers a
    /// voice chat room under the returned id. It then closes the panel and shows the success view.
    /// A voice room failure is only logged, so the created ride stands. A failed create closes the
    /// panel when the popup's action runs.
    /// </summary>
    private async UniTask CreateNewSRCourse()
    {
        if (!CheckCreateSuccess())
        {
            btnCreateCourse.interactable = true;
            return;
        }

        await _srCourseSettingController.UploadShareRideThumbnail();
        var rankConfig = _srCourseSettingController.GetRankConfig();
        var thumbnailUrl = (string.IsNullOrEmpty(_srCourseSettingController.GetThumbnailUrl()))
            ? _srCourseSelectController.GetCourseThumbnail()
            : _srCourseSettingController.GetThumbnailUrl();
        var postData = new PostObject
        {
            Title = _srCourseSettingController.GetTitle(),
            Description = _srCourseSettingController.GetDescription(),
            StartAt = _srCourseSettingController.GetStartDate(),
            MaxPlayer = _srCourseSettingController.GetMaxParticipant(),
            MinPlayer = _srCourseSettingController.GetMinParticipant(),
            IsActiveVoiceChat = _srCourseSettingController.GetVoiceChatStt(),
            ThumbnailURL = thumbnailUrl,
            CourseId = _srCourseSelectController.GetCourseId(),
            Points = new int[1],
            IsBonusScoreByPosition = rankConfig.isBonusScoreByPosition,
            TargetTime = null,
            ScoreBonusOnTargetTime = null,
            ScoreBonusOnFinish = null
        };

        if (rankConfig.scoreBonusOnFinish != 0)
            postData.ScoreBonusOnFinish = rankConfig.scoreBonusOnFinish;

        if (rankConfig.targetTime != 0)
        {
            postData.TargetTime = rankConfig.targetTime;
            postData.ScoreBonusOnTargetTime = rankConfig.scoreBonusOnTargetTime;
        }

        Debug.LogError(
            $"REQUEST DATA: {postData.Title}, {postData.Description}, {postData.StartAt}, {postData.MaxPlayer}, {postData.MinPlayer}, {postData.IsActiveVoiceChat}, {postData.ThumbnailURL}, {postData.CourseId}, {postData.Points}");
        // The returned id is reused below as the voice chat room's Id.
        var (isResult, id) = await CreateShareRide(postData);

        if (isResult)
        {
            await GetUserInfo();
            listSRController.UpdateUI();

            // The room's visitor capacity equals the ride's maximum participants.
            var (resultVoice, messageError) =
                await RegisterVoiceChatRoom(new PostCreateVoiceChatRoomRequest.PostObject
                {
                    Id = id,
                    Type = "voice",
                    VisitorNumber = _srCourseSettingController.GetMaxParticipant()
                });
            if (!resultVoice) Debug.LogError("Create voicechat room fail: " + messageError);

            HidePanelCreateSR();
            listSRController.ShowCreateSucceed();
        }
        else
        {
            UIPopupManager.CreatePopup<UIPopupBase>("シェアライドを作成に失敗しました。", () => { HidePanelCreateSR(); }).SetTitle(
                "シェアライド");
        }
    }

    /// <summary>
    /// Switches to edit mode: shows the delete button, loads the hosted ride into both controllers,
    /// opens the settings page, and relabels and rebinds the create button. RemoveAllListeners runs
    /// before AddListener, so reopening the panel does not stack handlers. OnEditComplete is
    /// captured by the new handler.
    /// </summary>
    public void ShowPanelEditSR(Action OnEditComplete = null)
    {
        btnDeleteSrRegister.SetActive(true);
        isCreateSR = false;
        _srCourseSelectController.ShowCreateInfo();
        _srCourseSelectController.InitCoursesInfo();
        _srCourseSelectController.SetCurrentCourseData();
        _srCourseSettingController.SetupDataSR();
        _srCourseSettingController.DisableWarning();
        _srCourseSettingController.SetupBtnChangeMap(true);
        GotoSelectCoursePage(false);
        _srCourseSettingController.ShowBackToSelectBtn();
        StartCoroutine(FadeController.Instance.ScreenFadeIn(mainPanel));
        btnCreateCourse.GetComponentInChildren<Text>().text = "シェアライド編集";
        btnCreateCourse.onClick.RemoveAllListeners();
        btnCreateCourse.interactable = true;
        btnCreateCourse.onClick.AddListener(() =>
        {
            Debug.Log("<color=red>EDIT SHARE RIDE</color>");
            // The button is disabled only after the date check passes, so a date error popup
            // leaves it clickable.
            CheckCourseDateExprice(true, async () =>
            {
                btnCreateCourse.interactable = false;
                await EditSRCourse(OnEditComplete);
            });
        });
    }

    /// <summary>
    /// Switches to create mode: hides the delete button and notify popup, resets date, rank and
    /// input fields, and opens the course-select page first.
    /// </summary>
    public void ShowPanelCreateSR()
    {
        btnDeleteSrRegister.SetActive(false);
        PopupNotify.SetActive(false);
        btnClosePopupNotify.SetActive(false);
        isCreateSR = true;
        _srCourseSelectController.HideCreateInfo();
        _srCourseSelectController.InitCoursesInfo();
        _srCourseSettingController.ShowBackToSelectBtn();
        _srCourseSettingController.DisableWarning();
        _srCourseSettingController.SetupBtnChangeMap(true);
        _srCourseSettingController.SetTodayDate();
        _srCourseSettingController.ClearRankSetup();
        _srCourseSettingController.ResetInput();
        btnCreateCourse.onClick.RemoveAllListeners();
        btnCreateCourse.interactable = true;
        GotoSelectCoursePage(true);
        btnCreateCourse.onClick.AddListener(() =>
        {
            Debug.Log("<color=red>CREATE SHARE RIDE</color>");
            CheckCourseDateExprice(false, () =>
            {
                btnCreateCourse.interactable = false;
                // After this call the button stays disabled unless CreateNewSRCourse returns early
                // on a validation error or the panel is shown again.
                CreateNewSRCourse().Forget();
            });
        });
        StartCoroutine(FadeController.Instance.ScreenFadeIn(mainPanel));
        btnCreateCourse.GetComponentInChildren<Text>().text = "シェアライド作成";
    }

    /// <summary>
    /// Parses the form's start date and the selected course's startDate and endDate with round-trip
    /// parsing. OnDone runs only if the start lies within that period, inclusive at both ends: a
    /// start equal to endDate passes, one second later fails. An unparsable string makes
    /// DateTime.Parse throw a FormatException. isEdit decides which course GetCourseSelect returns.
    /// </summary>
    private void CheckCourseDateExprice(bool isEdit, Action OnDone)
    {
        var startDate = DateTime.Parse(_srCourseSettingController.GetStartDate(), null,
            System.Globalization.DateTimeStyles.RoundtripKind);
        Debug.Log($"startDate: {startDate}");
        var shareRideCourse = _srCourseSelectController.GetCourseSelect(isEdit);
        Debug.Log("RuntimeData.hostedShareRide.course: " + shareRideCourse.name);
        var startDateCourse = DateTime.Parse(shareRideCourse.startDate, null,
            System.Globalization.DateTimeStyles.RoundtripKind);
        Debug.Log($"startDateCourse: {startDateCourse}");
        var endDateCourse = DateTime.Parse(shareRideCourse.endDate, null,
            System.Globalization.DateTimeStyles.RoundtripKind);
        Debug.Log($"endDateCourse: {endDateCourse}");
        if (startDate < startDateCourse)
            UIPopupManager.CreatePopup<UIPopupBase>("開始時間はコースの公開後の時間を指定してください").SetTitle("エラー");
        else if (startDate > endDateCourse)
            UIPopupManager.CreatePopup<UIPopupBase>("開始時間はコースの公開期間内を指定してください").SetTitle("エラー");
        else
            OnDone?.Invoke();
    }

    /// <summary>
    /// Fades mainPanel out and clears the form. If the JoinShareRideController reports a joined
    /// ride, its lobby room is shown again.
    /// </summary>
    private void HidePanelCreateSR()
    {
        StartCoroutine(FadeController.Instance.ScreenFadeOut(mainPanel, true, 0, null, false));
        Debug.LogError("HidePanelCreateSR");
        if (FindObjectOfType<JoinShareRideController>().CheckJoinSR())
            FindObjectOfType<JoinShareRideController>().showLobbyRoom();
        _srCourseSettingController.CleanField();
    }

    /// <summary>
    /// Same fade and form clearing as HidePanelCreateSR, without the lobby step.
    /// </summary>
    public void HidePanelWhenGameCancel()
    {
        StartCoroutine(FadeController.Instance.ScreenFadeOut(mainPanel, true, 0, null, false));
        Debug.LogError("HidePanelCreateSR When game cancel");
        _srCourseSettingController.CleanField();
    }

    /// <summary>
    /// Deletes the currently hosted ride by its id; the call's result is not used.
    /// </summary>
    private async UniTask DeleteSR()
    {
        await DeleteShareRide(RuntimeData.hostedShareRide.id);
    }

    private void OnDisable()
    {
        // While the share ride lock is off and a MapFreeRideScreen exists, disabling this
        // component also closes the panel.
        if (!NotificationDetection.IsLockShareRide)
        {
            if (FindObjectOfType<MapFreeRideScreen>())
                HidePanelCreateSR();
            _srCourseSettingController.OnClickReSelectCourse -= () => { GotoSelectCoursePage(true); };
        }
    }

    /// <summary>
    /// Stores the player count in numberJoinedPlayer instead of returning it. WhenAll here wraps a
    /// single task, so this simply waits for GetShareRidePlayer to finish.
    /// </summary>
    public async UniTask GetJoinedPlayer(int hostedShareRideId)
    {
        PlayerInfo[] sharePlayer = null;

        async UniTask LoadJoinedPlayer()
        {
            sharePlayer = await GetShareRidePlayer(hostedShareRideId);
            numberJoinedPlayer = sharePlayer.Length;
        }

        await UniTask.WhenAll(LoadJoinedPlayer());
    }
}
