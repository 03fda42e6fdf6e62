/*
 * Drives a course-list screen. It has a scroll list whose items are filled from the share-ride
 * list when RoomManager.mode is 6 and from the training list otherwise, plus detail views that
 * load one course's map data when an item is clicked. The InitData and ShareRideInitData variants
 * give scroll.Initialize one placeholder per course, and the scroll then calls CreateOneItem for
 * each index, so the info lists must already be filled. Image callbacks record per-index flags
 * that CheckDownloadedImages uses to hide the quick-load overlay. Clicks write the downloaded
 * course into RuntimeData.courseInfo, which other screens share.
 */
using UniRx;
using UniRx.Async;
using DG.Tweening;
using jp.co.galvivio.Application;
using jp.co.galvivio.Application.RoomManagement;
using Mapbox.Utils;
using static Networking.Api;
using Newtonsoft.Json;
using RBLib.ExtensionMethods;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class CourseMapScreen : MonoBehaviour
{
    /// <summary>
    /// Hidden from the inspector and looked up in Start instead; ShowDownloadScreen hands it the
    /// download screen it creates.
    /// </summary>
    [HideInInspector]
    [SerializeField]
    protected NotificationDetection notificationDetection;
    /// <summary>
    /// Read by LoadCourse by index; InitData() sizes the scroll from its count.
    /// </summary>
    public List<Course> freeRideInfos;
    /// <summary>
    /// Read by index in the mode-6 branch of CreateOneItem and in LoadShareRideCourse and
    /// ReloadCourseInfo, so item indices must match positions in this list.
    /// </summary>
    public List<ShareRideCourse> shareRideInfos;
    /// <summary>
    /// Number of leading list items whose images must all be ready before the quick-load overlay is
    /// hidden; shorter lists only need every item.
    /// </summary>
    private const int MAX_ITEM_CONCURRENT_LOADING = 8;

    [SerializeField] protected CategorySortManager categorySortManager;
    /// <summary>
    /// Source for non-mode-6 items in CreateOneItem and for LoadTraining.
    /// </summary>
    public List<Course> trainingsInfos;
    [SerializeField] public UIScrollBase scroll;
    [SerializeField] protected OnlineMapsComponent map;
    [SerializeField] public MapboxComponent mapbox;
    [SerializeField] protected DownloadScreen downloadScreenPrefab;
    [SerializeField] protected Button btnBack;
    public UIItemListGhost currentGhostSelectItem;
    protected UIItemListPlayer currentPlayerSelectItem;
    /// <summary>
    /// Filled by GetGhosts with the selected training results first and then the configured ghosts;
    /// this list feeds the ghost scroll.
    /// </summary>
    public List<ItemDataBase> m_bestResultList = new List<ItemDataBase>();
    /// <summary>
    /// Results after the ones taken into m_bestResultList, converted to GhostInfo, at most three.
    /// </summary>
    public List<GhostInfo> m_npcList = new List<GhostInfo>();
    /// <summary>
    /// Rebuilt by GetPlayers from the share-ride player response; its count is shown against the
    /// ride's maxPlayer.
    /// </summary>
    public List<ShareRidePlayer> m_sharePlayerList = new List<ShareRidePlayer>();
    /// <summary>
    /// Courses with this id get the 無料 suffix for non-premium users, and ShowCourseData only opens
    /// training items whose name contains that suffix.
    /// </summary>
    protected readonly int FREE_COURSE_ID = 81;

    protected DownloadScreen downloadScreen;
    /// <summary>
    /// The currently highlighted scroll item; each load or refresh unselects it before selecting
    /// another.
    /// </summary>
    protected UIScrollItemBase selectedLogo;

    [SerializeField] private MapFreeRideScreen shareRideController;
    [SerializeField] private MapTrainningScreen _mapTrainningScreen;
    [SerializeField] protected TrainingCourseDetail detailTrainingCanvas;
    [SerializeField] protected SRCourseDetail detailShareRideCanvas;
    /// <summary>
    /// Key is the scroll item index. Item1 marks the avatar as downloaded and Item2 marks the
    /// thumbnail as downloaded; an index counts as loaded only when both are true.
    /// </summary>
    private Dictionary<int, (bool, bool)> _listLoadedCourse = new Dictionary<int, (bool, bool)>();

    [SerializeField] private CourseLoaderHelper DownloadHelper;
    /// <summary>
    /// Guards the quick-load hide so it runs once per list build. The last created item resets it
    /// to false, and the first complete check sets it to true.
    /// </summary>
    bool _isLoadCourseSucceed;

    public CourseInfo CourseInfoData => RuntimeData.courseInfo;

    /// <summary>
    /// Wires the scroll's create and click callbacks before any list is initialized, so every item
    /// built later goes through CreateOneItem.
    /// </summary>
    protected virtual void Start()
    {
        notificationDetection = FindObjectOfType<NotificationDetection>();
        // A negative sorting order draws this canvas behind canvases that use the default order 0.
        GetComponentInChildren<Canvas>().sortingOrder = -1;
        scroll.OnCreateOneItem = CreateOneItem;
        scroll.OnClickOneItem = OnClickItem;
        mapbox.UpdateMapComponent();
    }

    /// <summary>
    /// Destroys the list's item objects, so a re-enabled screen starts with an empty list until a
    /// list is initialized again.
    /// </summary>
    protected virtual void OnDisable()
    {
        ClearShareRideData();
    }

    /// <summary>
    /// Called by the scroll once per item as it is created. It fills the item from the info list at
    /// the same index and registers image callbacks that update _listLoadedCourse.
    /// </summary>
    protected virtual void CreateOneItem(UIScrollItemBase item)
    {
        if (RoomManager.mode == 6)
        {
            var courseInfo = item as UIItemListCourse;
            var index = courseInfo.MyIndex;

            // Index 0 starts a new list build, so flags left over from the previous list are
            // dropped here.
            if (index == 0)
            {
                _listLoadedCourse.Clear();
            }

            // The lambda reads MyIndex again when it runs, so it records the item's index at
            // download time rather than at creation.
            courseInfo.OnAvatarDownloaded = () =>
            {
                var index = courseInfo.MyIndex;

                // Keeps the thumbnail flag if that callback already fired. For example, a
                // thumbnail-first item goes from (false, true) to (true, true).
                if (_listLoadedCourse.ContainsKey(index))
                {
                    _listLoadedCourse[index] = (true, _listLoadedCourse[index].Item2);
                }
                else
                {
                    _listLoadedCourse.Add(index, (true, false));
                }

                CheckDownloadedImages();
            };

            courseInfo.OnThumbnailDownloaded = () =>
            {
                var index = courseInfo.MyIndex;

                if (_listLoadedCourse.ContainsKey(index))
                {
                    _listLoadedCourse[index] = (_listLoadedCourse[index].Item1, true);
                }
                else
                {
                    _listLoadedCourse.Add(index, (false, true));
                }

                CheckDownloadedImages();
            };

            // Free-course id for non-premium users: the title gets the 無料 suffix, which
            // ShowCourseData checks in the training branch.
            courseInfo.SetText((!RuntimeData.isPremium && shareRideInfos[index].id == FREE_COURSE_ID) ? shareRideInfos[index].title + "無料" : shareRideInfos[index].title);
            courseInfo.SetThumbnail(shareRideInfos[index].thumbnailUrl);
            courseInfo.Time.text = MyUtils.ConvertSecoundToTime(shareRideInfos[index].course.videoTime,true);
            courseInfo.SetCourseID(shareRideInfos[index].id);

            // The exact format must match the server string. The result is converted to local
            // time, then shown as month.day and "HH:mm~".
            DateTime date = DateTime.ParseExact(shareRideInfos[index].startAt,
                                               "yyyy-MM-ddTHH:mm:ss.fffZ",
                                                null,
                                                System.Globalization.DateTimeStyles.RoundtripKind);
            date = date.ToLocalTime();
            var startAt = date.ToString("MM.dd");
            var time = date.ToString("HH:mm") + "~";
            courseInfo.SetTime(startAt, time);

            var length = MyUtils.FormatCourseLength(shareRideInfos[index].course.totalDistance);
            courseInfo.SetDistance(length);

            courseInfo.SetHost(shareRideInfos[index].userHost.nickname, shareRideInfos[index].userHost.iconId, shareRideInfos[index].userHost.iconUrl);

            // Both badges are reset first because scroll items can be reused; at most one is
            // switched back on below.
            courseInfo.SetImageHost(false);
            courseInfo.SetImageRegister(false);
            Debug.Log(string.Format("____host: {0}_user: {1} || isUserJoined: {2}_cond: {3}",
                                    shareRideInfos[index].hostId, 
                                    RuntimeData.user.info.userId, 
                                    shareRideInfos[index].isUserJoined, 
                                    shareRideInfos[index].hostId == RuntimeData.user.info.userId));

            // A host gets only the host badge, even if the ride also reports isUserJoined.
            if (shareRideInfos[index].hostId == RuntimeData.user.info.userId)
            {
                Debug.Log("____USER IS HOST");
                courseInfo.SetImageHost(true);
            }
            else
            {
                Debug.Log("____USER IS REGISTERED");
                if (shareRideInfos[index].isUserJoined)
                {
                    courseInfo.SetImageRegister(true);
                }
            }
            // After the last index is created, images are requested for the whole list at once,
            // and the one-shot hide flag is re-armed.
            if (item.MyIndex == shareRideInfos.Count - 1)
            {
                var listCourse = scroll.ListItems.Select(x => x as UIItemListCourse).ToList();
                DownloadHelper.DownloadListImageAsync(listCourse);

                _isLoadCourseSucceed = false;
            }
        }
        else
        {
            // Training items register no avatar callback, so only the thumbnail decides
            // completeness for them.
            var courseInfo = item as UIItemListCourse;
            var index = courseInfo.MyIndex;
            if (index == 0)
            {
                _listLoadedCourse.Clear();
            }

            courseInfo.OnThumbnailDownloaded = () =>
            {
                var index = courseInfo.MyIndex;

                if (_listLoadedCourse.ContainsKey(index))
                {
                    _listLoadedCourse[index] = (_listLoadedCourse[index].Item1, true);
                }
                else
                {
                    // The avatar flag starts true here, so the first thumbnail callback alone
                    // makes the index complete.
                    _listLoadedCourse.Add(index, (true, true));
                }

                CheckDownloadedImages();
            };

            // Same free-course suffix rule as the share-ride branch, using the course name.
            courseInfo.SetText((!RuntimeData.isPremium && trainingsInfos[index].id == FREE_COURSE_ID) ? trainingsInfos[index].name + "無料" : trainingsInfos[index].name);
            courseInfo.SetThumbnail(trainingsInfos[index].imageUrl);
            courseInfo.Time.text = MyUtils.ConvertSecoundToTime(trainingsInfos[index].videoTime,true);
            courseInfo.SetCourseID(trainingsInfos[index].id);
            // When a course has no tags, "0" is passed in place of a tag.
            courseInfo.SetTag((trainingsInfos[index].tags == null || trainingsInfos[index].tags.Length == 0) ? "0": trainingsInfos[index].tags[0]);
            Debug.Log($"Trainning : {trainingsInfos[index].resolutions?.Length}");

            courseInfo.SetImageNew(trainingsInfos[index].isNew);
            courseInfo.SetImageFavorite(trainingsInfos[index].isFavorite);
            courseInfo.SetMission(trainingsInfos[index].missions);

            // Items stay visible only when now falls strictly between startDate and endDate, both
            // parsed with the current culture; items outside that window are kept but hidden.
            if (DateTime.Compare(DateTime.Parse(trainingsInfos[index].startDate), DateTime.Now) < 0 && DateTime.Compare(DateTime.Now, DateTime.Parse(trainingsInfos[index].endDate)) < 0)
            {
                courseInfo.gameObject.SetActive(true);
            }
            else
            {
                courseInfo.gameObject.SetActive(false);
            }

            // Same end-of-list trigger as the share-ride branch, based on trainingsInfos.Count.
            if (item.MyIndex == trainingsInfos.Count - 1)
            {
                var listCourse = scroll.ListItems.Select(x => x as UIItemListCourse).ToList();
                DownloadHelper.DownloadListImageAsync(listCourse);

                _isLoadCourseSucceed = false;
            }
        }
    }

    /// <summary>
    /// Runs after every image callback. It counts complete indices from 0 up to the smaller of the
    /// recorded entry count and MAX_ITEM_CONCURRENT_LOADING. For example, with 5 rides all
    /// complete, count is 5, which equals the total; with 20 rides, the overlay hides once indices
    /// 0–7 are complete.
    /// </summary>
    private void CheckDownloadedImages()
    {
        var count = 0;
        // The loop bound is the number of recorded entries, not the list length, so indices are
        // checked only up to how many items have reported.
        for (int i = 0; i < _listLoadedCourse.Count; i++)
        {
            if (_listLoadedCourse.ContainsKey(i) && i < MAX_ITEM_CONCURRENT_LOADING)
            {
                if (_listLoadedCourse[i].Item1 && _listLoadedCourse[i].Item2)
                {
                    count++;
                }
            }

            if (count >= MAX_ITEM_CONCURRENT_LOADING)
            {
                break;
            }
        }

        // Lists shorter than eight items must reach their own length, because count can never
        // reach eight.
        var totalLoadedItem = RoomManager.mode == 6 ? shareRideInfos.Count : trainingsInfos.Count;

        if (count == MAX_ITEM_CONCURRENT_LOADING || count == totalLoadedItem)
        {
            // Only the first qualifying callback after a list build hides the overlay; later ones
            // change nothing.
            if (!_isLoadCourseSucceed)
            {
                _isLoadCourseSucceed = true;

                if (RoomManager.mode == 6)
                {
                    var shareRideController = FindObjectOfType<MapFreeRideScreen>();

                    if (shareRideController)
                    {
                        StartCoroutine(shareRideController.HideQuickLoad());
                    }
                }
                else
                {
                    var trainningController = FindObjectOfType<MapTrainningScreen>();

                    if (trainningController)
                    {
                        StartCoroutine(trainningController.HideQuickLoad());
                    }
                }
            }
        }
    }

    /// <summary>
    /// The click starts the async load without awaiting it.
    /// </summary>
    protected virtual void OnClickItem(int index) 
    {
        Debug.Log("ONE COURSE CLICKED");
        ShowCourseData(index).Forget();
    }

    /// <summary>
    /// In share-ride mode it shows the loader, fades in the detail canvas, then loads the ride. In
    /// training mode, non-premium users get the unlock prompt unless the item is the free course.
    /// </summary>
    private async UniTask ShowCourseData(int index)
    {
        if(RoomManager.mode == 6)
        {
            await shareRideController.ShowQuickLoad();
            Debug.Log("SHARE RIDE COURSE CLICKED");
            StartCoroutine(FadeController.Instance.ScreenFadeIn(detailShareRideCanvas.gameObject));
            await LoadShareRideCourse(index);

        }
        else
        {
            // Relies on the suffix added in CreateOneItem, so a non-free course shows
            // UnlockContent instead of loading.
            if (!RuntimeData.isPremium && !(scroll.ListItems[index] as UIItemListCourse).CourseName.Contains("無料"))
            {
                _mapTrainningScreen.UnlockContent();
            }
            else
            {
                await _mapTrainningScreen.ShowQuickLoad();
                Debug.Log("TRAINING RIDE COURSE CLICKED");
                StartCoroutine(FadeController.Instance.ScreenFadeIn(detailTrainingCanvas.gameObject));
                await LoadTraining(index);
            }
        }
    }

    /// <summary>
    /// Free-ride load. It replaces RuntimeData.courseInfo with the downloaded map data, overlays
    /// the list metadata on it, moves the selection, starts the ghost fetch and redraws the map.
    /// </summary>
    protected virtual async UniTask LoadCourse(int index)
    {
        // The downloaded JSON supplies the route data; the fields set below come from the course
        // list.
        RuntimeData.courseInfo = await DownloadCourseInfo(freeRideInfos[index].mapUrl);
        Debug.Log("---------LoadCourse: " + freeRideInfos[index].mapUrl);
        Debug.Log(JsonUtility.ToJson(RuntimeData.courseInfo));

        RuntimeData.courseInfo.Name = freeRideInfos[index].name;
        RuntimeData.courseInfo.Overview = freeRideInfos[index].overview;
        RuntimeData.courseInfo.ID = freeRideInfos[index].id.ToString();
        RuntimeData.courseInfo.StreamVideo = freeRideInfos[index].streamVideo;
        RuntimeData.courseInfo.listIdSound = freeRideInfos[index].musicId.ToList();
        Debug.Log(RuntimeData.courseInfo.PlaceList.Count);
        RuntimeData.courseInfo.listResolution = freeRideInfos[index].resolutions != null
                                                                  ? freeRideInfos[index].resolutions.ToList() 
                                                                  : new List<Resolution>();

        // Only one item stays highlighted: the previous one is unselected before the clicked one
        // is selected.
        if (selectedLogo != null)
        {
            selectedLogo.UnSelect();
        }

        currentGhostSelectItem?.UnSelect();
        currentGhostSelectItem = null;

        // Runs without awaiting, so the map redraw below can happen before the ghost list is
        // filled.
        GetGhosts(freeRideInfos[index].id).Forget();

        selectedLogo = scroll.ListItems[index];
        selectedLogo.Select();

        // AppConfig.USE_MAP_BOX chooses which map component is told that new course data is ready.
        if (AppConfig.USE_MAP_BOX)
        {
            mapbox.OnCreateDataVideoSuccess();
        }
        else
        {
            map.OnCreateDataVideoSuccess();
        }

    }

    /// <summary>
    /// Loads the clicked share ride. It returns early on a null list, an empty list or an
    /// out-of-range index, leaving RuntimeData untouched. Otherwise it records the focused ride,
    /// downloads its course and fills the detail canvas.
    /// </summary>
    protected virtual async UniTask LoadShareRideCourse(int index)
    {
        Debug.LogError("--------------LOAD SHARE RIDE COURSE ---------------- ");

        // These guards run before any shared state is written, so an invalid click leaves the
        // previous focus and course in place.
        if (shareRideInfos == null)
        {
            return;
        }

        if (shareRideInfos.Count == 0)
        {
            return;
        }

        if (index > shareRideInfos.Count - 1 || index < 0)
        {
            return;
        }

        RuntimeData.currentFocusShareRide = shareRideInfos[index].Clone() as ShareRideCourse;
        // ReloadCourseInfo looks the focused ride up by id and falls back to this index.
        RuntimeData.currentSRIndex = index;

        // Map data comes from the ride's nested course, while shareRideId keeps the ride's own id
        // separate from the course id.
        RuntimeData.courseInfo = await DownloadCourseInfo(shareRideInfos[index].course.mapUrl);

        RuntimeData.courseInfo.Name = shareRideInfos[index].course.name;
        RuntimeData.courseInfo.shareRideId = shareRideInfos[index].id.ToString();
        RuntimeData.courseInfo.Overview = shareRideInfos[index].course.overview;
        RuntimeData.courseInfo.ID = shareRideInfos[index].course.id.ToString();
        RuntimeData.courseInfo.listResolution = shareRideInfos[index].course.resolutions != null
                                                                      ? shareRideInfos[index].course.resolutions.ToList()
                                                                      : new List<Resolution>();

        if (selectedLogo != null)
        {
            selectedLogo.UnSelect();
        }

        // Clears both ghost and player selections, so nothing from the previous ride stays
        // highlighted.
        currentGhostSelectItem?.UnSelect();
        currentGhostSelectItem = null;

        currentPlayerSelectItem?.UnSelect();
        currentPlayerSelectItem = null;

        // Fetches the player list for the ride id without awaiting it; GetPlayers clears the
        // player scroll before the request.
        GetPlayers(shareRideInfos[index].id).Forget();

        selectedLogo = scroll.ListItems[index];
        selectedLogo.Select();


        if (AppConfig.USE_MAP_BOX)
        {
            mapbox.OnCreateDataVideoSuccess();
        }
        else
        {
            map.OnCreateDataVideoSuccess();
        }

        // The detail canvas is filled after courseInfo is set, and CheckButtonCondition runs after
        // InitSRCourseDetail has the ride.
        detailShareRideCanvas.InitSRCourseDetail(shareRideInfos[index]);
        detailShareRideCanvas.CheckButtonCondition();
    }

    /// <summary>
    /// Reloads course data for the focused ride after the list may have changed. It finds the ride
    /// by id and otherwise keeps the stored index. For example, a focused ride moved from index 2
    /// to 0 resolves to 0, and currentSRIndex is updated. Selection and map are left as they are.
    /// </summary>
    public async UniTask ReloadCourseInfo()
    {
        var index = RuntimeData.currentSRIndex;
        // Without a focused ride, the stored index is used directly.
        if (RuntimeData.currentFocusShareRide != null)
        {
            var focusedIndex = shareRideInfos.FindIndex(x => x.id == RuntimeData.currentFocusShareRide.id);
            if (focusedIndex >= 0)
            {
                index = focusedIndex;
                RuntimeData.currentSRIndex = index;
            }
        }
        // The focus is re-taken from the current list, so it carries the list's latest field
        // values.
        RuntimeData.currentFocusShareRide = shareRideInfos[index].Clone() as ShareRideCourse;

        RuntimeData.courseInfo = await DownloadCourseInfo(shareRideInfos[index].course.mapUrl);

        RuntimeData.courseInfo.Name = shareRideInfos[index].course.name;
        RuntimeData.courseInfo.shareRideId = shareRideInfos[index].id.ToString();
        RuntimeData.courseInfo.Overview = shareRideInfos[index].course.overview;
        RuntimeData.courseInfo.ID = shareRideInfos[index].course.id.ToString();
        RuntimeData.courseInfo.StreamVideo = shareRideInfos[index].course.streamVideo;
        // isRace360 is derived here: any non-blank StreamVideo sets it true.
        RuntimeData.courseInfo.isRace360 = !string.IsNullOrWhiteSpace(RuntimeData.courseInfo.StreamVideo);
        RuntimeData.courseInfo.listResolution = shareRideInfos[index].course.resolutions != null
                                                                      ? shareRideInfos[index].course.resolutions.ToList()
                                                                      : new List<Resolution>();
    }

    /// <summary>
    /// Base version does nothing; overrides provide the share-ride fetch.
    /// </summary>
    public virtual async UniTask GetShareRideInfos()
    {
        await UniTask.CompletedTask;
    }

    /// <summary>
    /// Training load. Like LoadCourse it sets courseInfo and the selection, but it fetches no
    /// ghosts and always notifies the Mapbox component.
    /// </summary>
    protected virtual async UniTask LoadTraining(int index)
    {
        RuntimeData.courseInfo = await DownloadCourseInfo(trainingsInfos[index].mapUrl);
        Debug.LogError(JsonUtility.ToJson(RuntimeData.courseInfo));
        RuntimeData.courseInfo.Name = trainingsInfos[index].name;
        RuntimeData.courseInfo.Overview = trainingsInfos[index].overview;
        RuntimeData.courseInfo.ID = trainingsInfos[index].id.ToString();
        RuntimeData.courseInfo.StreamVideo = trainingsInfos[index].streamVideo;
        RuntimeData.courseInfo.listResolution = trainingsInfos[index].resolutions != null
                                                                  ? trainingsInfos[index].resolutions.ToList()
                                                                  : new List<Resolution>();
        // musicId is copied into a new list on courseInfo.
        RuntimeData.courseInfo.listIdSound = trainingsInfos[index].musicId.ToList();
        if (selectedLogo != null)
        {
            selectedLogo.UnSelect();
        }

        selectedLogo = scroll.ListItems[index];
        selectedLogo.Select();
        // Calls Mapbox regardless of AppConfig.USE_MAP_BOX, unlike the other loads.
        mapbox.OnCreateDataVideoSuccess();

    }

    /// <summary>
    /// Creates the download screen once under this screen's canvas and reuses it after that,
    /// refreshing it with the current courseInfo each time.
    /// </summary>
    protected virtual void ShowDownloadScreen()
    {
        if (!downloadScreen)
        {
            downloadScreen = Instantiate(downloadScreenPrefab, GetComponentInChildren<Canvas>().transform);
        }

        downloadScreen.SetupScreen(RuntimeData.courseInfo);
        downloadScreen.gameObject.SetActive(true);

        // Gives notificationDetection the current download screen instance.
        notificationDetection.downloadScreen = downloadScreen;
    }

    public virtual void OnBackBtnClick()
    {
        ScreenManager.Instance.OpenHomeScreen(true);
    }

    /// <summary>
    /// Builds the free-ride list from freeRideInfos, one empty placeholder per course, then loads
    /// index 0 without awaiting.
    /// </summary>
    public void InitData()
    {
        if (!AppConfig.USE_MAP_BOX)
        {
            map.SetMapListener();
        }
        // Placeholders carry no data; the scroll only needs the count, and CreateOneItem reads the
        // info lists by index.
        List<ItemDataBase> dataList = new List<ItemDataBase>();

        foreach (var item in freeRideInfos)
        {
            dataList.Add(new ItemDataBase());
        }
        scroll.Initialize(dataList);

        LoadCourse(0).Forget();
    }
    /// <summary>
    /// Rebuilds the share-ride list from scratch: old item objects are destroyed before
    /// initializing, and the default sort is applied only to a non-empty list.
    /// </summary>
    public void ShareRideInitData()
    {
        if (!AppConfig.USE_MAP_BOX)
        {
            map.SetMapListener();
        }

        var dataList = new List<ItemDataBase>();
        // Old items are destroyed and the list is cleared before Initialize, so CreateOneItem
        // starts again at index 0.
        scroll.ListItems.ForEach(item => Destroy(item.gameObject));
        scroll.ListItems.Clear();
        foreach (var item in shareRideInfos)
        {
            dataList.Add(new ItemDataBase());
        }
        scroll.Initialize(dataList);

        // An empty list skips the default sort.
        if(dataList.Count == 0)
        {
            return;
        }

        categorySortManager.SetSharerideListDefaultSort();
    }

    /// <summary>
    /// Awaits the player fetch, unlike the calls elsewhere that fire GetPlayers and do not wait.
    /// </summary>
    private async UniTask LoadPlayers(int shareRideId)
    {
        await GetPlayers(shareRideId);
    }

    /// <summary>
    /// Destroys every list item object and empties the scroll's list; OnDisable calls this.
    /// </summary>
    public void ClearShareRideData()
    {
        Debug.Log("CLEAR LIST COURSE");
        scroll.ListItems.ForEach(item => Destroy(item.gameObject));
        scroll.ListItems.Clear();
    }

    /// <summary>
    /// Re-initializes the share-ride list without destroying items first, then highlights the item
    /// whose id matches the focused ride, if there is one.
    /// </summary>
    public void ShareRideRefreshData()
    {
        Debug.Log("<color=green>RESET LIST SHARE RIDE</color>");
        if (!AppConfig.USE_MAP_BOX)
        {
            map.SetMapListener();
        }

        var dataList = new List<ItemDataBase>();

        foreach (var item in shareRideInfos)
        {
            dataList.Add(new ItemDataBase());
        }

        // The old highlight is cleared after Initialize, whether or not a matching ride is found
        // below.
        scroll.Initialize(dataList);
        if (selectedLogo != null)
        {
            selectedLogo.UnSelect();
        }

        if(shareRideInfos == null)
        {
            return;
        }

        // Matching is by ride id, so the highlight follows the focused ride to its new position
        // after reordering.
        for (int i = 0; i < shareRideInfos.Count; i++)
        {
            if (RuntimeData.currentFocusShareRide != null && shareRideInfos[i].id == RuntimeData.currentFocusShareRide.id)
            {
                selectedLogo = scroll.ListItems[i];
                selectedLogo.Select();
            }
        }
    }

    /// <summary>
    /// Sizes the scroll from the given list's count only; the items are filled from trainingsInfos,
    /// so that field must hold matching data.
    /// </summary>
    public void InitData(List<Course> dataList)
    {
        if (!AppConfig.USE_MAP_BOX)
        {
            map.SetMapListener();
        }

        var itemBaseList = new List<ItemDataBase>();
        foreach (var item in dataList)
        {
            itemBaseList.Add(new ItemDataBase());
        }
        scroll.Initialize(itemBaseList);
    }

    /// <summary>
    /// Sizes the scroll from the given list's count only; CreateOneItem in mode 6 reads
    /// shareRideInfos, so that field must line up with dataList.
    /// </summary>
    public void ShareRideInitData(List<ShareRideCourse> dataList)
    {
        if (!AppConfig.USE_MAP_BOX)
        {
            map.SetMapListener();
        }

        var itemBaseList = new List<ItemDataBase>();
        foreach (var item in dataList)
        {
            itemBaseList.Add(new ItemDataBase());
        }
        scroll.Initialize(itemBaseList);
    }

    /// <summary>
    /// Fetches the course JSON at url and returns its CourseInfo.
    /// </summary>
    protected async UniTask<CourseInfo> DownloadCourseInfo(string url)
    {
        var response = await ObservableUnityWebRequest.GetAsObservable(url);
        var courseData = JsonConvert.DeserializeObject<CourseData>(response);

        // A response that deserializes to null gives null here, not an exception.
        return courseData == null ? null : courseData.CourseInfo;
    }

    /// <summary>
    /// Fetches the course's best results and the configured ghosts in parallel, then builds the
    /// ghost lists and fills the training detail's ghost scroll.
    /// </summary>
    private async UniTask GetGhosts(int courseId)
    {
        ResultGame[] userGhost = null;
        GhostInfo[] ghostPro = null;

        // Both local functions write the captured arrays, so the arrays are read only after both
        // requests finish.
        await UniTask.WhenAll(LoadCourseResult(), LoadConfigedGhost());

        Debug.LogError("GetBestResult: " + userGhost.Length.ToString());
        m_bestResultList.Clear();

        // When the current user appears among the results, one extra result is taken. For example,
        // with 10 results including the user, takeNumber is 4, indices 0–3 go to the best list and
        // indices 4–6 become NPCs.
        int takeNumber = (userGhost.FirstOrDefault(x => x.userId == RuntimeData.user.info.userId) != null) ? 4 : 3;
        // Take runs before OrderBy, so the first takeNumber results in response order are then
        // sorted by time.
        m_bestResultList.AddRange(
            userGhost.Take(takeNumber)
                    .OrderBy(x => x.time)
                    .Select(x => new GhostData<ResultGame>(x.id, x, x.playerName, "")));

        // Configured ghosts follow the user results in the same list and are not sorted.
        m_bestResultList.AddRange(ghostPro.Select(x => new GhostData<GhostInfo>(x.id, x, x.displayName, "")));

        m_npcList.Clear();
        // Skip uses the same takeNumber, so no result appears in both lists.
        m_npcList.AddRange(
            userGhost.Skip(takeNumber).Take(3).Select(
                x => new GhostInfo()
                {
                    id = x.id,
                    iconUrl = x.iconUrl,
                    name = x.playerName,
                    time = (int)x.time
                }));

        Debug.LogError("npc_list: " + JsonConvert.SerializeObject(m_npcList));

        // Only the best-result list is shown; m_npcList is just filled and logged here.
        detailTrainingCanvas.scrollPlayerGhost.Initialize(m_bestResultList);
        return;

        async UniTask LoadCourseResult()
        {
            var result = await Networking.Api.Courses.GetTraningBestResults(courseId);
            userGhost = result;
        }

        async UniTask LoadConfigedGhost()
        {
            var result = await Networking.Api.Courses.GetGhost(courseId);
            ghostPro = result;
        }
    }

    /// <summary>
    /// Base version does nothing; overrides handle a host editing the ride.
    /// </summary>
    public virtual async UniTask UpdateCourseWhenHostEdit() {
        await UniTask.CompletedTask;
    }

    /// <summary>
    /// Refreshes the player list only for the focused share ride; updates for any other ride, or
    /// when nothing is in focus, are logged and ignored.
    /// </summary>
    public void UpdateListPlayerSR(int shareRideId)
    {
        if (RuntimeData.currentFocusShareRide != null)
        {
            if (shareRideId != RuntimeData.currentFocusShareRide.id)
            {
                Debug.LogError("Player that update not in the current focus SR");
                return;
            }
        }
        else
        {
            Debug.LogError("No SR is in focus");
            return;
        }

        GetPlayers(shareRideId).Forget();
    }

    /// <summary>
    /// Clears the player scroll, fetches the ride's players, converts them into m_sharePlayerList
    /// and refills the scroll.
    /// </summary>
    private async UniTask GetPlayers(int courseId)
    {
        PlayerInfo[] sharePlayer = null;
        // The old player items are destroyed before the request, so the list stays empty while the
        // fetch is pending.
        detailShareRideCanvas.scrollPlayer.ListItems.ForEach(item => Destroy(item.gameObject));
        detailShareRideCanvas.scrollPlayer.ListItems.Clear();

        // WhenAll with one task just awaits LoadSharePlayer, which writes sharePlayer.
        await UniTask.WhenAll(LoadSharePlayer());

        m_sharePlayerList.Clear();
        // Each response entry becomes one ShareRidePlayer, so the count shown below equals the
        // response length.
        for (int i = 0; i < sharePlayer.Length; i++)
        {
            m_sharePlayerList.Add(new ShareRidePlayer()
            {
                playerInfo = new RecordPlayerInfo
                {
                    nickname = sharePlayer[i].nickname,
                    iconUrl = sharePlayer[i].iconUrl,
                    userId = sharePlayer[i].playerId,
                    introduction = sharePlayer[i].introduction,
                    rankPlayer = sharePlayer[i].rankPlayer
                },
                shareRideInfo = new ShareRideInfo
                {
                    registerAt = sharePlayer[i].registerAt
                }
            });
        }

        var dataList = new List<ItemDataBase>();
        foreach (var item in sharePlayer)
        {
            dataList.Add(new ItemDataBase());
        }

        // Shows joined against capacity; for example, 3 players on a ride with maxPlayer 6 shows
        // "3/6".
        detailShareRideCanvas.numberPlayer.text = string.Format("{0}/{1}", m_sharePlayerList.Count, RuntimeData.currentFocusShareRide.maxPlayer);

        detailShareRideCanvas.scrollPlayer.Initialize(dataList);

        return;

        async UniTask LoadSharePlayer()
        {
            var result = await Networking.Api.Courses.GetShareRidePlayer(courseId);
            sharePlayer = result;
        }
    }
}
