/*
 * Drives a course-picking screen. InitCoursesInfo resets the selection and fetches the course list
 * into freeRideInfos. The scroll view is then rebuilt with empty placeholder items, and
 * CreateOneItem fills each one by index from that list. Clicking an item highlights it, reveals
 * the info panel and runs LoadCourse, which downloads the course JSON, fills both the select and
 * setting panels, and hands the result to the map. The sort methods reorder freeRideInfos in place
 * and rebuild the scroll, so item indexes always follow the list's current order.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Rendering;
using UniRx.Async;
using UniRx;
using System.Linq;

public class SRCourseSelectController : MonoBehaviour
{
    [SerializeField] protected UIScrollBase scroll;

    [SerializeField, Header("UI Course Select")]
    private Text txtCourseTitle;
    [SerializeField] private Text txtCreator;
    [SerializeField] private Text txtCreateDate;
    [SerializeField] private Image courseThumbnail;
    [SerializeField] private Text txtCourseDuration;
    [SerializeField] private Text txtCourseLength;
    [SerializeField] private Text txtAveGradient;
    [SerializeField] public Button btnShowPopupDescription;
    [SerializeField] private Button buttonShowDescription;
    [SerializeField] private Text txtDescription;
    [SerializeField] private GameObject descriptionPanel;
    [SerializeField] private GameObject requestSelectPanel;
    [SerializeField] private GameObject InfoPanel;

    [SerializeField, Header("UI Course Setting")]
    private Text txtCourseTitleInfo;
    [SerializeField] private Image courseThumbnailInfo;
    [SerializeField] private Text txtCourseDurationInfo;
    [SerializeField] private Text txtCourseLenghtInfo;
    [SerializeField] private Text txtAveGradientInfo;
    [SerializeField] private Button btnShowPopupDescriptionInfo;

    [SerializeField, Header("Other Ref")]
    protected OnlineMapsComponent map;
    [SerializeField] protected MapboxComponent mapbox;


    [SerializeField] protected UIItemListCourse currentCourse;

    [SerializeField] private int courseSelectTitleMaxLenght;
    [SerializeField] private int courseSettingTitleMaxLenght;

    /// <summary>
    /// Backing list for the scroll view; item N on screen shows element N here, so anything that
    /// reorders it must also rebuild the scroll.
    /// </summary>
    private List<Course> freeRideInfos;

    public CourseInfo selectedCourse;

    private string selectedCourseThumbnailUrl;

    private UIScrollItemBase selectedLogo;

    /// <summary>
    /// Counts LoadCourse calls so that a download which finishes after a newer click can recognise
    /// itself as stale.
    /// </summary>
    private int loadCourseRequest;

    /// <summary>
    /// The scroll callbacks are wired here, so the scroll must not create items before Start has
    /// run.
    /// </summary>
    private void Start()
    {
        scroll.OnCreateOneItem = CreateOneItem;
        scroll.OnClickOneItem = OnClickItem;
        buttonShowDescription.onClick.AddListener(ShowDesPanel);

    }

    /// <summary>
    /// When a course is already chosen, re-enabling the screen goes straight to the info panel
    /// instead of the request-select prompt.
    /// </summary>
    private void OnEnable()
    {
        if (selectedCourse != null)
        {
            descriptionPanel.SetActive(false);
            InfoPanel.SetActive(true);
            requestSelectPanel.SetActive(false);
            return;
        }
    }

    public void HideCreateInfo()
    {
        txtCreator.gameObject.SetActive(false);
        txtCreateDate.gameObject.SetActive(false);
    }

    public void ShowCreateInfo()
    {
        txtCreator.gameObject.SetActive(true);
        txtCreateDate.gameObject.SetActive(true);
    }

    /// <summary>
    /// Clears any earlier selection and shows the request-select panel, then starts the list fetch
    /// without awaiting it, so the scroll fills in later.
    /// </summary>
    public void InitCoursesInfo()
    {
        Debug.LogError("InitCoursesInfo");
        txtCreator.text = "ホスト名 : " + RuntimeData.user.info.nickname;

        txtCreateDate.text = "予約締め切り : " + DateTime.Now.ToString("MM月dd日 hh:mm");

        descriptionPanel.SetActive(false);
        InfoPanel.SetActive(false);
        requestSelectPanel.SetActive(true);

        selectedCourse = null;

        GetFreeRideInfos().Forget();

    }

    /// <summary>
    /// A null API result becomes an empty list, so the scroll is rebuilt with zero items rather
    /// than being left unset.
    /// </summary>
    private async UniTask GetFreeRideInfos()
    {
        var freeRideModeInfos = await Networking.Api.PlayMode.GetFreeRideMode();
        if(freeRideModeInfos != null)
        {
            freeRideInfos = new List<Course>(freeRideModeInfos);
        }
        else
        { 
            freeRideInfos = new List<Course>();
        }
        SetDataAfterSortCourse(freeRideInfos);
    }

    /// <summary>
    /// Creates one empty ItemDataBase per course, because CreateOneItem reads the real data from
    /// freeRideInfos by index rather than from the item data.
    /// </summary>
    public void InitData()
    {
        if (!AppConfig.USE_MAP_BOX)
        {
            map.SetMapListener();
        }
        List<ItemDataBase> itemDatas = new List<ItemDataBase>();
        foreach (var item in freeRideInfos)
        {
            itemDatas.Add(new ItemDataBase());
        }
        scroll.Initialize(itemDatas);
    }

    /// <summary>
    /// Only the count of dataList matters here. The items still read freeRideInfos, so the list
    /// passed in must be freeRideInfos or share its order.
    /// </summary>
    public void InitDataCourse(List<Course> dataList)
    {
        if (!AppConfig.USE_MAP_BOX)
        {
            map.SetMapListener();
        }
        List<ItemDataBase> itemDatas = new List<ItemDataBase>();
        foreach (var item in dataList)
        {
            itemDatas.Add(new ItemDataBase());
        }
        scroll.Initialize(itemDatas);
    }

    /// <summary>
    /// Fills only the setting panel, from the hosted share ride's course rather than from the
    /// scroll selection.
    /// </summary>
    public void SetCurrentCourseData()
    {
        var temp = RuntimeData.hostedShareRide.course;
        txtCourseTitleInfo.text = temp.name;

        txtCourseDurationInfo.text = MyUtils.ConvertSecoundToTime(temp.videoTime);

        string length = "";

        // Converts metres to kilometres with two decimals, e.g. 1500 becomes "1.50".
        length = ((float)(temp.totalDistance / 1000f)).ToString("N2");
        txtCourseLenghtInfo.text = length != "" ? length : "0";

        string td = temp.slopeType;
        // Slope codes other than the three listed are shown as they are.
        switch (td)
        {
            case "LOOSE":
                td = "緩い";
                break;
            case "AVERAGE":
                td = "平坦";
                break;
            case "SLOPE":
                td = "厳しい";
                break;
        }
        txtAveGradientInfo.text = td;
    }

    /// <summary>
    /// Both the select and setting panels are filled, so either view shows the same course.
    /// </summary>
    protected virtual async UniTask LoadCourse(int index)
    {
        string temp;

        // Example: clicking item 0 and then item 3 gives requests 1 and 2; when request 1
        // finishes, the counter is already 2 and its result is dropped.
        int request = ++loadCourseRequest;
        var currentCourseInfo = await DownloadCourseInfo(freeRideInfos[index].mapUrl);
        if (request != loadCourseRequest)
        {
            return;
        }
        selectedCourse = currentCourseInfo;

        Debug.LogError("mapurl: " + freeRideInfos[index].mapUrl);

        Debug.LogError(JsonUtility.ToJson(selectedCourse));
        // The downloaded CourseInfo is overlaid with name, overview, ID and stream video from the
        // list entry, so those fields come from the list, not the JSON.
        selectedCourse.Name = freeRideInfos[index].name;
        txtCourseTitle.text = selectedCourse.Name;
        txtCourseTitleInfo.text = selectedCourse.Name;

        // Text scrollers on the title parents are refreshed if present, so marquee text picks up
        // the new length.
        txtCourseTitle.transform.parent.GetComponent<TextScrollerController>()?.UpdateText();
        txtCourseTitleInfo.transform.parent.GetComponent<TextScrollerController>()?.UpdateText();

        Debug.Log("<color=red>Course Name: " + selectedCourse.Name + "</color>");

        selectedCourse.Overview = freeRideInfos[index].overview;
        selectedCourse.ID = freeRideInfos[index].id.ToString();
        selectedCourse.StreamVideo = freeRideInfos[index].streamVideo;

        txtCourseDuration.text = MyUtils.ConvertSecoundToTime(freeRideInfos[index].videoTime);
        txtCourseDurationInfo.text = MyUtils.ConvertSecoundToTime(freeRideInfos[index].videoTime);

        txtDescription.text = freeRideInfos[index].overview;
        string t = MyUtils.FormatCourseLength(freeRideInfos[index].totalDistance);
        txtCourseLength.text = t;
        txtCourseLenghtInfo.text = t;

        temp = freeRideInfos[index].slopeType;

        switch (temp)
        {
            case "LOOSE":
                temp = "緩い";
                break;
            case "AVERAGE":
                temp = "平坦";
                break;
            case "SLOPE":
                temp = "厳しい";
                break;
        }
        txtAveGradient.text = temp;
        txtAveGradientInfo.text = temp;

        Debug.Log(selectedCourse.PlaceList.Count);

        // Stored before the image request starts; the callback compares against it so a thumbnail
        // for an earlier selection is ignored.
        selectedCourseThumbnailUrl = freeRideInfos[index].imageUrl;
        if (!string.IsNullOrEmpty(freeRideInfos[index].imageUrl))
        {
            Debug.Log("Get image here");
            SingletonMonoBehaviour<DownloadImageManager>.Instance.LoadImage(freeRideInfos[index].imageUrl, (imgSprite, param) =>
            {
                if (selectedCourseThumbnailUrl != freeRideInfos[index].imageUrl)
                {
                    return;
                }
                if (imgSprite != null)
                {
                    courseThumbnail.sprite = imgSprite;
                    courseThumbnailInfo.sprite = imgSprite;
                }
                else
                {
                    courseThumbnail.sprite = null;
                    courseThumbnailInfo.sprite = null;
                }
            }, ImageAction.CROP, 732, 732, CacheType.Temp);
        }

        // A null resolutions array becomes an empty list, so later readers can iterate without a
        // null check.
        selectedCourse.listResolution = freeRideInfos[index].resolutions != null
            ? new List<Resolution>(freeRideInfos[index].resolutions) : new List<Resolution>();

        // Only one scroll item is kept in the selected state; the previous one is unselected
        // first.
        if (selectedLogo != null)
        {
            selectedLogo.UnSelect();
        }
        selectedLogo = scroll.ListItems[index];
        selectedLogo.Select();
        // The map backend is chosen by AppConfig.USE_MAP_BOX, the same flag that decides whether
        // InitData registers the OnlineMaps listener.
        if (AppConfig.USE_MAP_BOX)
        {
            mapbox.OnCreateDataMap(selectedCourse);
        }
        else
        {
            map.OnCreateDataVideoSuccess();
        }
    }

    /// <summary>
    /// list is the same object as freeRideInfos, so Sort reorders the field itself, which is what
    /// keeps scroll indexes and data aligned.
    /// </summary>
    public void SortShareRideName(bool up = false)
    {
        SortName sortName = new SortName();
        sortName.up = up;
        var list = freeRideInfos;
        list.Sort(sortName);
        SetDataAfterSortCourse(list);
    }

    public void SortShareRideTime(bool up = false)
    {
        SortTime sortTime = new SortTime();
        sortTime.up = up;

        var list = freeRideInfos;
        list.Sort(sortTime);
        SetDataAfterSortCourse(list);
    }

    public void SortFavorite(bool up)
    {
        SortFavorite sort = new SortFavorite();
        sort.up = up;
        var list = freeRideInfos;
        list.Sort(sort);
        SetDataAfterSortCourse(list);
    }

    public void SortNewUpdate(bool up)
    {
        SortNewUpdate sort = new SortNewUpdate();
        sort.up = up;
        var list = freeRideInfos;
        list.Sort(sort);
        SetDataAfterSortCourse(list);
    }

    public void SortStartTime(bool up)
    {
        SortStartTime sort = new SortStartTime();
        sort.up = up;
        var list = freeRideInfos; 
        list.Sort(sort);
        SetDataAfterSortCourse(list);
    }

    /// <summary>
    /// Destroys every existing item and empties ListItems before rebuilding; Unity's Destroy takes
    /// effect at the end of the frame, but the list is cleared at once.
    /// </summary>
    private void SetDataAfterSortCourse(List<Course> listSort)
    {
        foreach (var item in scroll.ListItems)
        {
            Destroy(item.gameObject);
        }
        scroll.ListItems.Clear();
        InitDataCourse(listSort);
    }

    /// <summary>
    /// Fetches the JSON by awaiting a UniRx web-request observable and parses it with the Json.NET
    /// copy bundled under Mapbox; returns null when parsing yields null.
    /// </summary>
    protected async UniTask<CourseInfo> DownloadCourseInfo(string url)
    {
        string courseJson = await ObservableUnityWebRequest.GetAsObservable(url);
        CourseData data = Mapbox.Json.JsonConvert.DeserializeObject<CourseData>(courseJson);

        return data != null ? data.CourseInfo : null;
    }

    /// <summary>
    /// Moves the highlight from the previously clicked item to this one; currentCourse may start
    /// null, or be set from the inspector.
    /// </summary>
    private void OnClickItem(int index)
    {
        if (currentCourse != null)
        {
            currentCourse.GetComponent<UIItemListCourse>().highlightCreate.SetActive(false);
        }
        currentCourse = scroll.ListItems[index].GetComponent<UIItemListCourse>();
        currentCourse.highlightCreate.SetActive(true);

        // Fades the info panel in only on the first click; later clicks keep it visible while the
        // new course loads.
        if (!InfoPanel.activeInHierarchy)
        {
            //コースを事前にDLして表示する
            StartCoroutine(FadeController.Instance.ScreenFadeIn(InfoPanel, 0f));
        }
        LoadCourse(index).Forget();
        descriptionPanel.SetActive(false);
        requestSelectPanel.SetActive(false);
    }

    /// <summary>
    /// The index comes from the item itself (MyIndex), so its text always matches freeRideInfos at
    /// the time the scroll was built.
    /// </summary>
    private void CreateOneItem(UIScrollItemBase item)
    {
        UIItemListCourse uiItem = (UIItemListCourse)item;
        int id = uiItem.MyIndex;
        uiItem.SetText(freeRideInfos[id].name, 20);
        uiItem.HideTag();
        uiItem.Time.text = MyUtils.ConvertSecoundToTime(freeRideInfos[id].videoTime);
        // Adds ButtonClick to the first Button found under the item; items are recreated on each
        // sort, so each new instance gets its own component.
        GameObject go = FindChildWithButtonComponent(uiItem.transform);
        if(go)
        {
            go.AddComponent<ButtonClick>();
        }
    }
    
    /// <summary>
    /// Depth-first search of descendants only; the parent itself is never checked, and null comes
    /// back when no Button exists.
    /// </summary>
    GameObject FindChildWithButtonComponent(Transform parent)
    {
        foreach (Transform child in parent)
        {
            if (child.GetComponent<Button>() != null)
            {
                return child.gameObject;
            }
            GameObject result = FindChildWithButtonComponent(child);
            if (result != null)
            {
                return result;
            }
        }
        return null;
    }

    public string GetCourseThumbnail()
    {
        return selectedCourseThumbnailUrl;
    }

    /// <summary>
    /// Returns -1 when nothing is selected. Otherwise it parses the ID, which LoadCourse stores
    /// from an int, so it parses back to the same number.
    /// </summary>
    public int GetCourseId()
    {
        if (selectedCourse == null || string.IsNullOrEmpty(selectedCourse.ID))
        {
            return -1;
        }
        return int.Parse(selectedCourse.ID);
    }

    private void ShowDesPanel()
    {
        descriptionPanel.SetActive(!descriptionPanel.activeInHierarchy);
    }

    /// <summary>
    /// Edit mode returns the hosted ride's course; otherwise it looks up the list entry whose id
    /// matches the selected course ID, or null if none matches.
    /// </summary>
    public Course GetCourseSelect(bool isEdit)
    {
        if(isEdit)
        {
            return RuntimeData.hostedShareRide.course;
        }
        return freeRideInfos.Find(x => x.id == int.Parse(selectedCourse.ID));
    }
}
