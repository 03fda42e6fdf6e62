/*
 * Fills one row of a course list: text setters write name, tag, start time and distance, and badge
 * objects are switched on or off. Host and thumbnail work in two steps: SetHost and SetThumbnail
 * only record where the image comes from, and LoadAvatar and LoadThumbanil later fetch and apply
 * it, so each setter must run before its loader. Both loaders return a Task that completes, and
 * raise their callback, once the image step is done, whether or not a sprite arrived.
 */
using System;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;

public class UIItemListCourse : UIScrollItemBase
{
    [SerializeField]
    private Text text;
    [SerializeField]
    private Text tagTime;
    [SerializeField]
    private Sprite imageNormal;
    [SerializeField]
    private Image imgCourse;
    [SerializeField]
    private Text totalDistance;
    [SerializeField] Text Nickname;
    [SerializeField] Image Avatar;

    [SerializeField] public GameObject highlightCreate;
    [SerializeField] GameObject ImageNew;
    [SerializeField] GameObject imgFavorite;
    [SerializeField] GameObject imgCourseRegister;
    [SerializeField] GameObject imgCourseHost;
    [SerializeField] GameObject missionInfo;


    int CourseID;
    string _courseThumbnailUrl, _hostUrl;
    int _hostIconId;

    public string CourseName => text?.text ?? string.Empty;

    public Text Time;
    public Text startTime;
    public Text startMinute;

    public void SetText(string textStr, int maxlength = 20)
    {
        text.text = textStr;
        // Rebuilding now gives the text its correct layout size in the same frame instead of on
        // the next layout pass.
        LayoutRebuilder.ForceRebuildLayoutImmediate(text.rectTransform);
    }

    /// <summary>
    /// Hides the tag's parent object, so its background goes with the text.
    /// </summary>
    public void HideTag() => tagTime.transform.parent.gameObject.SetActive(false);
  
    public void SetTag(string textStr)
    {
        tagTime.text = textStr;
    }

    public void SetCourseID(int courseId) => CourseID = courseId;

    public int GetCourseID() => CourseID;

    public void SetTime(string textStr, string textStrMinute)
    {
        startTime.text = textStr;
        startMinute.text = textStrMinute;
    }

    public override void UnSelect()
    {
    }

    public override void Select()
    {
    }

    public override void SetImage(Sprite imgSprite)
    {
        if (imgCourse == null) return;

        imgCourse.sprite = imgSprite;
        imgCourse.preserveAspect = true;
    }

    public void SetDistance(string total) {
        totalDistance.text = total;
    }

    public override void SetHost(string nickname, int iconId, string iconUrl)
    {
        Nickname.text = nickname;
        _hostUrl = iconUrl;
        _hostIconId = iconId;
    }

    public void SetImageHost(bool isOn)
    {
        imgCourseHost.SetActive(isOn);
    }

    public void SetImageRegister(bool isOn)
    {
        imgCourseRegister.SetActive(isOn);
    }


    public void SetImageNew(bool isActive) => ImageNew.SetActive(isActive);

    public void SetImageFavorite(bool isActive) => imgFavorite.SetActive(isActive);

    public void SetMission(MissionData[] mission)
    {
        // Shown only for a non-null, non-empty mission array.
        if (missionInfo) missionInfo.SetActive(mission is not null && mission.Length > 0);
    }

    public async Task LoadAvatar()
    {
        // Wraps the callback-based image loader in a Task so callers can await the avatar.
        var tcs = new TaskCompletionSource<bool>();
        if (!string.IsNullOrEmpty(_hostUrl))
        {
            SingletonMonoBehaviour<DownloadImageManager>.Instance.LoadImage(_hostUrl, (imgSprite, @params) =>
            {
                // The sprite is applied only when both it and the Avatar image exist, but the
                // callback and the Task complete either way.
                if (this.Avatar != null && imgSprite != null)
                    this.Avatar.sprite = imgSprite;
                
                OnAvatarDownloaded?.Invoke();
                tcs.SetResult(true);
            }, ImageAction.CROP, 140, 140, CacheType.None, ImageAction.ASYNC_LOADING);
        }
        else
        {
            // Without a URL the built-in icon list is indexed by the stored icon id.
            this.Avatar.sprite = AssetModels.Instance.UserIconList[_hostIconId];
            OnAvatarDownloaded?.Invoke();
            tcs.SetResult(true);
        }

        await tcs.Task;
    }

    public Action OnAvatarDownloaded;

    public void SetThumbnail(string thumbnailUrl)
    {
        _courseThumbnailUrl = thumbnailUrl;
    }

    public async Task LoadThumbanil()
    {
        var tcs = new TaskCompletionSource<bool>();
        if (SingletonMonoBehaviour<DownloadImageManager>.Instance.CheckURLCache(_courseThumbnailUrl))
        {
            SetImage(SingletonMonoBehaviour<DownloadImageManager>.Instance.GetCacheSprite(_courseThumbnailUrl));
            OnThumbnailDownloaded?.Invoke();
            tcs.SetResult(true);
            return;
        }
        // A miss downloads the thumbnail cropped to 732 by 732 and cached as Temp, unlike the
        // avatar, which uses no cache.
        SingletonMonoBehaviour<DownloadImageManager>.Instance.LoadImage(_courseThumbnailUrl, (imgSprite, @params) =>
        {
            if (imgCourse != null)
                SetImage(imgSprite);

            OnThumbnailDownloaded?.Invoke();
            tcs.SetResult(true);
        }, ImageAction.CROP, 732, 732, CacheType.Temp, ImageAction.ASYNC_LOADING);
        await tcs.Task;
    }

    public Action OnThumbnailDownloaded;
}
