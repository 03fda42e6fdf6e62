/*
 * Drives the training course-selection screen. On enable it drops any game-room connection and
 * fetches training courses, keeping those whose start/end window contains the current time. It
 * hands them to the list and sort members inherited from CourseMapScreen. Picking a course
 * downloads its course data into RuntimeData, resets ghost selection, and loads ghosts and records
 * for it in parallel into the detail canvas. A loading overlay covers the screen until
 * HideQuickLoad fades it out, after a 5-second timer or when a fetch returns nothing. When
 * RoomManager reports a ready room, the user's garage choices are stored and GameScene is loaded.
 */
using jp.co.galvivio.Application.RoomManagement;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using UniRx.Async;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class MapTrainningScreen : CourseMapScreen
{
    [UnityEngine.SerializeField]
    public GameObject loading;
    [UnityEngine.SerializeField]
    private GameObject header;
    /// <summary>
    /// True while HideQuickLoad's fade-out runs, so overlapping hide requests are ignored.
    /// </summary>
    private bool isLoadingTransit = false;
    private bool hasDownloadCourse;
    /// <summary>
    /// Set from the selected course's ghostPriorityId each time LoadTraining runs; null until a
    /// course is chosen.
    /// </summary>
    private int? GhostPriorityId = null;

    /// <summary>
    /// Disconnects before subscribing to OnGameRoomReady, so a room left from a previous visit is
    /// gone first. The course fetch runs unawaited while AutoHideLoading starts the 5-second
    /// fallback. Back listeners are cleared before adding, so re-enabling the screen does not stack
    /// handlers.
    /// </summary>
    private void OnEnable()
    {
        Disconnect();
        RoomManager.OnGameRoomReady += OnGameRoomReady;

        GetTrainingInfos().Forget();
        StartCoroutine(AutoHideLoading());

        btnBack.onClick.RemoveAllListeners();
        btnBack.onClick.AddListener(() => { OnBackBtnClick(); });
    }

    /// <summary>
    /// Restores the loading overlay to active and fully opaque so the next visit starts covered,
    /// and removes the CanvasGroup on this screen's own object.
    /// </summary>
    private void OnDisable()
    {
        RoomManager.OnGameRoomReady -= OnGameRoomReady;
        isLoadingTransit = false;
        loading.SetActive(true);
        var canvas = loading.GetComponent<CanvasGroup>();
        canvas.alpha = 1;
        Destroy(gameObject.GetComponent<CanvasGroup>());
    }

    private void OnGameRoomReady()
    {
        Debug.Log("CONNECT SERVER SUCCESS!");
        JoinGame().Forget();
    }

    /// <summary>
    /// Waits one second, then records the user's garage choices in PlayerManager and PlayerPrefs,
    /// sends READY to the room and loads GameScene.
    /// </summary>
    async UniTask JoinGame()
    {
        await UniTask.Delay(TimeSpan.FromSeconds(1f));

        // Demo mode is on exactly when the BLE connected-device list is empty.
        BLEManager.Instance.IsDemo = BLEManager.Instance.connectedDevices.Count == 0;

        PlayerManager.Instance.IndexAvatarLocal = RuntimeData.user.info.garage.useAvatarId;
        PlayerManager.Instance.IndexBicycleLocal = RuntimeData.user.info.garage.useBicycleId;
        PlayerManager.Instance.IndeHelmetLocal = RuntimeData.user.info.garage.useHelmetId;
        PlayerManager.Instance.BicycleColorLocal = RuntimeData.user.info.garage.bicycleFrameColor;
        PlayerManager.Instance.BikerGender = RuntimeData.user.info.gender;

        PlayerPrefs.SetInt("SELECTED_AVATAR", RuntimeData.user.info.garage.useAvatarId);
        PlayerPrefs.SetInt("SELECTED_BICYCLE", RuntimeData.user.info.garage.useBicycleId);
        PlayerPrefs.SetString("BICYCLE_COLOR", RuntimeData.user.info.garage.bicycleFrameColor);
        PlayerPrefs.Save();

        RoomManager.Instance.GameRoom.Send(RoomConfig.SyncMessage.READY.ToString());

        SceneManager.LoadScene("GameScene");
    }

    void Disconnect()
    {
        RoomManager.Disconnect();
        PlayerManager.Instance.ClearData();
    }

    /// <summary>
    /// Showing fades the header's parent in and restarts both the auto-hide timer and the course
    /// fetch, as OnEnable does; hiding only fades the header's parent out.
    /// </summary>
    public void ShowMenuTraining(bool isActive)
    {
        if (isActive)
        {
            StartCoroutine(FadeController.Instance.ScreenFadeIn(header.transform.parent.gameObject, 0f, () =>
            {
                header.transform.parent.gameObject.SetActive(true);
            }, false));
            StartCoroutine(AutoHideLoading());
            GetTrainingInfos().Forget();
        }
        else
        {
            StartCoroutine(FadeController.Instance.ScreenFadeOut(header.transform.parent.gameObject, true, 0f, null, false));
        }
    }

    /// <summary>
    /// Fallback so the overlay does not stay up indefinitely: after 5 seconds it hides the overlay
    /// only if it is still fully opaque and the course detail canvas is not showing.
    /// </summary>
    IEnumerator AutoHideLoading()
    {
        yield return new WaitForSeconds(5f);
        if (loading.GetComponent<CanvasGroup>().alpha == 1 && !detailTrainingCanvas.gameObject.activeInHierarchy)
        {
            yield return HideQuickLoad();
        }
    }

    protected override void Start()
    {
        base.Start();
        scroll.HideAll();

        SetActiveRaceWithGhostButton(false);
    }

    public IEnumerator ShowQuickLoad()
    {
        yield return FadeController.Instance.ScreenFadeIn(loading, 0f, null, true);
    }

    public IEnumerator HideQuickLoad()
    {
        // Several paths call this (auto-hide, empty list, empty records); only one fade runs at a
        // time. The flag is cleared in the fade callback, and in OnDisable, which stops the fade.
        if (isLoadingTransit)
            yield break;

        isLoadingTransit = true;
        Debug.Log("<color=cyan>____HIDE QUICK LOAD</color>");
        yield return FadeController.Instance.ScreenFadeOut(loading, true, 0f, () =>
        {
            // Resets the overlay image to opaque black after the fade-out, so the next fade-in
            // starts from that colour.
            loading.GetComponent<UnityEngine.UI.Image>().color = new Color(0, 0, 0, 1);
            isLoadingTransit = false;
        }, true);
    }

    /// <summary>
    /// The index points into trainingsInfos and also into scroll.ListItems, so both lists must be
    /// in the same order. It downloads the course data, overwrites its name, overview and ID with
    /// the list's values, and clears the previous selection. It then starts the ghost fetch and
    /// refreshes the map and detail canvas.
    /// </summary>
    protected override async UniTask LoadTraining(int index)
    {
        RuntimeData.courseInfo = await DownloadCourseInfo(trainingsInfos[index].mapUrl);

        Debug.Log("Map url --- " + trainingsInfos[index].mapUrl);
        Debug.LogError(JsonConvert.SerializeObject(RuntimeData.courseInfo));
        RuntimeData.courseInfo.Name = trainingsInfos[index].name;
        RuntimeData.courseInfo.Overview = trainingsInfos[index].overview;
        RuntimeData.courseInfo.ID = trainingsInfos[index].id.ToString();

        // music + resolution
        RuntimeData.courseInfo.listIdSound = trainingsInfos[index].musicId.ToList();
        // Courses without resolutions get an empty list rather than null.
        RuntimeData.courseInfo.listResolution = trainingsInfos[index].resolutions != null
                                                                  ? trainingsInfos[index].resolutions.ToList()
                                                                  : new List<Resolution>();

        if (selectedLogo != null)
            selectedLogo.UnSelect();



        // Any previously chosen ghost is dropped, since ghosts belong to the previous course.
        if (currentGhostSelectItem != null)
        {
            currentGhostSelectItem.UnSelect();
        }

        currentGhostSelectItem = null;
        detailTrainingCanvas.ghostInfoSelected = false;


        GhostPriorityId = trainingsInfos[index].ghostPriorityId;
        // Not awaited, so the map and detail canvas update below runs while ghosts and records are
        // still loading.
        GetGhosts(trainingsInfos[index].id).Forget();

        selectedLogo = scroll.ListItems[index];
        selectedLogo.Select();
        // AppConfig.USE_MAP_BOX picks which map view receives the new course data.
        if (AppConfig.USE_MAP_BOX)
        {
            mapbox.OnCreateDataVideoSuccess();
        }
        else
        {
            map.OnCreateDataVideoSuccess();
        }
        detailTrainingCanvas.InitCourseDetail(trainingsInfos[index]);
    }

    void SetActiveRaceWithGhostButton(bool isInteractable)
    {
        if (isInteractable)
        {
            OnlineMapsUtils.HexToColor("00A1FF");
        }
        else
        {
            OnlineMapsUtils.HexToColor("797979");
        }
    }

    #region Sub & Diss

    /// <summary>
    /// Shows a yes/no popup; on yes it starts a purchase of the first entry of
    /// RuntimeData.subscriptionPlans, with an empty completion callback.
    /// </summary>
    public void UnlockContent()
    {
        string content1 = "サブスクリプション購入により、全てのコースのライドが可能となります。購入しますか？";

        UIPopupManager.CreatePopupByName<UIPopupYesNo>("PopupYesNo", content1, () =>
        {
            SingletonMonoBehaviour<IAPManager>.Instance.BuySubscription(RuntimeData.subscriptionPlans[0], (subscriptionId) =>
            {
            });
        }).SetTitle("課金　¥ 1,000円/月（サブスク）");
    }

    #endregion

    /// <summary>
    /// Rebuilds trainingsInfos from the server; a null response yields an empty list. A course is
    /// kept when its start is at or before now and its end at or after now. For example, start
    /// yesterday with end tomorrow is kept, while start tomorrow is dropped. For non-premium users
    /// the course with FREE_COURSE_ID is moved to index 0.
    /// </summary>
    private async UniTask GetTrainingInfos()
    {

        var response = await Networking.Api.PlayMode.GetTrainingMode();

        if (response != null)
        {
            trainingsInfos = new List<Course>();
            for (int i = 0; i < response.Length; i++)
            {
                // DateTime.Parse without a provider reads the dates with the current culture, and
                // both are compared against local time.
                var startCompare = DateTime.Compare(DateTime.Parse(response[i].startDate), DateTime.Now);
                var endCompare = DateTime.Compare(DateTime.Now, DateTime.Parse(response[i].endDate));
                if (startCompare <= 0 && endCompare <= 0)
                    trainingsInfos.Add(response[i]);
            }

            // free course on top
            if (!RuntimeData.isPremium)
            {
                Course free = trainingsInfos.FirstOrDefault(x => x.id == FREE_COURSE_ID);
                if (free != null)
                {
                    trainingsInfos.Remove(free);
                    trainingsInfos.Insert(0, free);
                }

            }
        }
        else
        {
            trainingsInfos = new List<Course>();
        }

        // With no courses the overlay is hidden at once instead of waiting for the timer.
        if (trainingsInfos.Count == 0)
            StartCoroutine(HideQuickLoad());

        TrainingInitData();
    }

    /// <summary>
    /// Sets up the map listener when Mapbox is off, then applies the default sort through
    /// categorySortManager.
    /// </summary>
    void TrainingInitData()
    {
        Debug.Log("TrainingInitData");
        if (!AppConfig.USE_MAP_BOX)
        {
            map.SetMapListener();
        }

        var listItem = trainingsInfos.Select(x => new ItemDataBase()).ToList();

        categorySortManager.SetDefaultSort();
    }

    /// <summary>
    /// Issues a GET and returns true only for a success status whose Content-Type media type starts
    /// with image/. Other statuses and HttpRequestException return false; other exception types
    /// propagate.
    /// </summary>
    async Task<bool> IsImageUrlAsync(string url)
    {
        using (HttpClient httpClient = new HttpClient())
        {
            try
            {
                HttpResponseMessage response = await httpClient.GetAsync(url);

                if (response.IsSuccessStatusCode)
                {
                    var contentType = response.Content.Headers.ContentType?.MediaType;
                    if (!string.IsNullOrEmpty(contentType) && contentType.StartsWith("image/"))
                    {
                        return true;
                    }
                }
            }
            catch (HttpRequestException)
            {
            }

            return false;
        }
    }

    /// <summary>
    /// Builds one ItemDataBase per course in list order and initializes the scroll with them. The
    /// items hold no course data, so position alone links an item to trainingsInfos.
    /// </summary>
    void TrainingInitData(List<Course> datasTraining)
    {
        List<ItemDataBase> listItem = datasTraining.Select(x => new ItemDataBase()).ToList();
        scroll.Initialize(listItem);
    }

    /// <summary>
    /// Finished course records for the selected course, rebuilt on each GetGhosts call.
    /// </summary>
    public List<ItemDataBase> m_recordList = new List<ItemDataBase>();
    /// <summary>
    /// Clears the detail canvas records, then fetches the user's best results, GetGhost entries and
    /// up to 10 course records concurrently. Each null response becomes an empty array, so the code
    /// below never sees null.
    /// </summary>
    private async UniTask GetGhosts(int courseId)
    {
        detailTrainingCanvas.ClearRecord();

        ResultGame[] userGhost = null;
        GhostInfo[] ghostPro = null;
        PlayerRecord[] courseRecord = null;

        async UniTask LoadUserGhost()
        {
            var arrResult = await Networking.Api.Courses.GetTraningBestResults(courseId);
            userGhost = arrResult ?? new ResultGame[0];
        }

        async UniTask LoadGhostPro()
        {
            var ghostResult = await Networking.Api.Courses.GetGhost(courseId);
            ghostPro = ghostResult ?? new GhostInfo[0];
        }

        async UniTask LoadCourseRecord()
        {
            var recordResult = await Networking.Api.Courses.GetCourseRecord(courseId, -1, 10);
            courseRecord = recordResult ?? new PlayerRecord[0];
        }

        // All three loads finish before any list is rebuilt.
        await UniTask.WhenAll(LoadUserGhost(), LoadGhostPro(), LoadCourseRecord());

        m_bestResultList.Clear();

        // Takes 4 results when the current user has any entry in userGhost, else 3. The results
        // are taken in server order and only then sorted by time. For example, with 10 results
        // including the user's, results 1 to 4 go to m_bestResultList and results 5 to 7 become
        // NPCs.
        int takeLength = userGhost.FirstOrDefault(x => x.userId == RuntimeData.user.info.userId) != null ? 4 : 3;
        m_bestResultList.AddRange(userGhost.Take(takeLength).OrderBy(x => x.time).Select(x => new GhostData<ResultGame>(x.id, x, x.playerName, "")));

        m_bestResultList.AddRange(ghostPro.Select(x => new GhostData<GhostInfo>(x.id, x, x.displayName, "")));


        m_npcList.Clear();
        // The next three results after those taken become NPC ghost entries, with time truncated
        // to int.
        m_npcList.AddRange(userGhost.Skip(takeLength).Take(3).Select(x => new GhostInfo()
        {
            id = x.id,
            iconUrl = x.iconUrl,
            name = x.playerName,
            time = (int)x.time
        }));
        Debug.Log("npc_list: " + JsonConvert.SerializeObject(m_npcList));

        {
            m_recordList.Clear();
            // Only finished records are listed.
            m_recordList.AddRange(courseRecord.Where(x => x.isFinish).Select(x => new GhostData<PlayerRecord>(x.id, x, x.player.nickname, "")));
            Debug.Log($"<color=cyan>____Course Record: {courseRecord.Length}, Show Record: {m_recordList.Count}</color>");

            // With no finished records there is nothing to wait for, so the overlay is hidden now.
            if (courseRecord.Length == 0 || m_recordList.Count == 0)
                await HideQuickLoad();

            detailTrainingCanvas.InitRecord(m_recordList);
        }

        detailTrainingCanvas.LoadListGhost();

        // Restarts the 5-second fallback so the overlay is still hidden if no other path hides it.
        StartCoroutine(AutoHideLoading());
    }

    /// <summary>
    /// Each Sort method sorts trainingsInfos in place, since temp refers to the same list, using a
    /// comparer whose up flag picks the direction. It then rebuilds the scroll items so their order
    /// still matches LoadTraining's indexing.
    /// </summary>
    public void SortTrainingName(bool up)
    {
        var sortByText = new SortName();
        sortByText.up = up;
        List<Course> temp = trainingsInfos;
        temp.Sort(sortByText);

        SetDataAfterSort(temp);
    }

    public void SortTrainingTime(bool up)
    {
        var sortByDistance = new SortTime();
        sortByDistance.up = up;
        var temp = trainingsInfos;
        temp.Sort(sortByDistance);

        SetDataAfterSort(temp);
    }

    public void SortFavorite(bool up)
    {
        var sortByState = new SortFavorite();
        sortByState.up = up;
        var temp = trainingsInfos;
        temp.Sort(sortByState);

        SetDataAfterSort(temp);
    }

    public void SortNewUpdate(bool up)
    {
        var sortByState = new SortNewUpdate();
        sortByState.up = up;
        var temp = trainingsInfos;
        temp.Sort(sortByState);

        SetDataAfterSort(temp);
    }

    public void SortStartTime(bool up)
    {
        var sortByState = new SortStartTime();
        sortByState.up = up;
        var temp = trainingsInfos;
        temp.Sort(sortByState);

        SetDataAfterSort(temp);
    }

    /// <summary>
    /// Destroys every current item object and empties ListItems before recreating, so no stale
    /// items remain alongside the new ones.
    /// </summary>
    void SetDataAfterSort(List<Course> ListSort)
    {
        foreach (var item in scroll.ListItems)
        {
            Destroy(item.gameObject);
        }
        scroll.ListItems.Clear();

        TrainingInitData(ListSort);
    }
}
