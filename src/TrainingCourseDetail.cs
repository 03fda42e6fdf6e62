using System.Collections.Generic;
using System.IO;
using System.Linq;
using jp.co.galvivio.Application.RoomManagement;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The detail panel of a training course: its data, the ghosts to ride against, the course records
/// and the course video download. A ride starts alone or against the chosen ghost; it joins the
/// course's training room, and the training screen goes on to the ride scene once the room is ready.
/// </summary>
public class TrainingCourseDetail : MonoBehaviour
{
    public UIScrollBase scrollPlayerGhost;
    public bool ghostInfoSelected;

    [SerializeField] private UIScrollBase scrollRecord;
    [SerializeField] private Text txtCourseName;
    [SerializeField] private Text txtOverview;
    [SerializeField] private Text txtDistance;
    [SerializeField] private Text txtVideoTime;
    [SerializeField] private Text txtSlope;
    [SerializeField] private Button btnStartSolo;
    [SerializeField] private Button btnStartGhost;
    [SerializeField] private Button btnDownload;
    [SerializeField] private Button btnClose;
    [SerializeField] private DownloadScreen downloadScreen;

    private MapTrainningScreen trainingScreenCache;
    private ItemDataBase selectedGhost;
    private Course course;
    private bool isSetUp;

    /// <summary>
    /// The training screen this panel belongs to.
    /// </summary>
    private MapTrainningScreen trainingScreen => trainingScreenCache != null
        ? trainingScreenCache
        : trainingScreenCache = GetComponentInParent<MapTrainningScreen>(true);

    private void Awake()
    {
        SetUpLists();
    }

    /// <summary>
    /// The lists may be filled before the panel is first shown, so they are set up on first use.
    /// </summary>
    private void SetUpLists()
    {
        if (isSetUp)
        {
            return;
        }

        isSetUp = true;
        scrollPlayerGhost.OnCreateOneItem = CreateGhostItem;
        scrollPlayerGhost.OnClickOneItem = OnClickGhost;
        scrollRecord.OnCreateOneItem = CreateRecordItem;
    }

    private void Start()
    {
        btnStartSolo.onClick.AddListener(() => StartTraining(false));
        btnStartGhost.onClick.AddListener(() => StartTraining(true));
        btnDownload.onClick.AddListener(ShowDownloadScreen);
        btnClose.onClick.AddListener(() => gameObject.SetActive(false));
    }

    public void InitCourseDetail(Course course)
    {
        this.course = course;
        txtCourseName.text = course.name ?? "";
        txtOverview.text = course.overview ?? "";
        txtDistance.text = MyUtils.FormatCourseLength(course.totalDistance);
        txtVideoTime.text = MyUtils.ConvertSecoundToTime(course.videoTime, true);
        switch (course.slopeType)
        {
            case "LOOSE":
                txtSlope.text = "緩い";
                break;
            case "AVERAGE":
                txtSlope.text = "平坦";
                break;
            case "SLOPE":
                txtSlope.text = "厳しい";
                break;
            default:
                txtSlope.text = course.slopeType ?? "";
                break;
        }

        selectedGhost = null;
        btnStartGhost.interactable = false;
    }

    /// <summary>
    /// Shows the training screen's best results and configured ghosts; none is chosen yet.
    /// </summary>
    public void LoadListGhost()
    {
        selectedGhost = null;
        ghostInfoSelected = false;
        btnStartGhost.interactable = false;
        SetUpLists();
        scrollPlayerGhost.Initialize(trainingScreen.m_bestResultList);
    }

    public void InitRecord(List<ItemDataBase> records)
    {
        SetUpLists();
        scrollRecord.Initialize(records);
    }

    public void ClearRecord()
    {
        scrollRecord.HideAll();
    }

    private void CreateGhostItem(UIScrollItemBase item)
    {
        var ghostItem = (UIItemListGhost)item;
        switch (item.CurrentData)
        {
            case GhostData<ResultGame> result:
                ghostItem.SetGhostData(result.data);
                break;
            case GhostData<GhostInfo> ghost:
                ghostItem.SetGhostData(ghost.data);
                break;
        }
    }

    private void CreateRecordItem(UIScrollItemBase item)
    {
        if (item.CurrentData is GhostData<PlayerRecord> record)
        {
            ((UIItemListGhost)item).SetGhostData(record.data);
        }
    }

    private void OnClickGhost(int index)
    {
        var item = scrollPlayerGhost.ListItems[index] as UIItemListGhost;
        if (item == null)
        {
            return;
        }

        trainingScreen.currentGhostSelectItem?.UnSelect();
        item.Select();
        trainingScreen.currentGhostSelectItem = item;
        selectedGhost = item.CurrentData;
        ghostInfoSelected = true;
        btnStartGhost.interactable = true;
    }

    private void ShowDownloadScreen()
    {
        // Shown first: the screen sets up its list when it is enabled.
        downloadScreen.gameObject.SetActive(true);
        downloadScreen.SetupScreen(RuntimeData.courseInfo);
        var notificationDetection = FindObjectOfType<NotificationDetection>();
        if (notificationDetection != null)
        {
            notificationDetection.downloadScreen = downloadScreen;
        }
    }

    /// <summary>
    /// A ride needs the course video, downloaded or streamed; without either the download screen
    /// opens instead.
    /// </summary>
    private void StartTraining(bool withGhost)
    {
        var courseInfo = RuntimeData.courseInfo;
        if (courseInfo == null)
        {
            return;
        }

        if (!HasVideo(courseInfo))
        {
            UIPopupManager.CreatePopup<UIPopupBase>("コース動画をダウンロードしてください。").SetTitle("トレーニング");
            ShowDownloadScreen();
            return;
        }

        if (withGhost && selectedGhost == null)
        {
            return;
        }

        var playerManager = SingletonMonoBehaviour<PlayerManager>.Instance;
        playerManager.IsGhostRacingMode = withGhost;
        playerManager.IsRacingWithNPC = false;
        if (withGhost)
        {
            RuntimeData.GhostInfo = GhostResult(selectedGhost);
        }

        // The ride scene shows the focused course's name and overview.
        RuntimeData.curentFocusCourse = course;
        FileUtils.WriteFileByPath(string.Format(StringManager.VIDEO_DATA_PATH, Application.persistentDataPath, courseInfo.ID), JsonUtility.ToJson(courseInfo));

        RuntimeData.user.type = ClientType.PLAYER;
        var options = new Dictionary<string, object>
        {
            { "name", RuntimeData.user.info.nickname },
            { "userId", RuntimeData.user.info.userId },
            { "clientType", "PLAYER" }
        };
        if (withGhost)
        {
            // The room rides the ghost at the pace of its time; the result screen drops the suffix again.
            options["ghosts"] = new[] { new Dictionary<string, object> { { "name", RuntimeData.GhostInfo.playerName + "のゴースト" }, { "time", RuntimeData.GhostInfo.time } } };
        }
        // One training room per rider and course.
        var roomName = $"TRAINING_{courseInfo.ID}_{RuntimeData.user.info.userId}";
        Debug.Log("Join training room " + roomName);
        RoomManager.QuickConnect(roomName, options, Room.GAME_ROOM);
        trainingScreen.loading.SetActive(true);
    }

    private static bool HasVideo(CourseInfo courseInfo)
    {
        if (!string.IsNullOrWhiteSpace(courseInfo.StreamVideo))
        {
            return true;
        }

        var folder = Application.persistentDataPath + "/Courses/Videos/";
        return Directory.Exists(folder)
               && Directory.GetFiles(folder).Any(file => Path.GetFileNameWithoutExtension(file).StartsWith(courseInfo.ID + "_"));
    }

    /// <summary>
    /// A configured ghost has no ride of its own; its name, icon and time stand for one.
    /// </summary>
    private static ResultGame GhostResult(ItemDataBase ghost)
    {
        switch (ghost)
        {
            case GhostData<ResultGame> result:
                return result.data;
            case GhostData<GhostInfo> info:
                return new ResultGame
                {
                    id = info.data.id,
                    playerName = info.data.displayName,
                    iconUrl = info.data.iconUrl,
                    time = info.data.time
                };
            default:
                return null;
        }
    }
}
