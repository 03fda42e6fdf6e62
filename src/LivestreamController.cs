/*
 * Runs a menu screen with three panels held in listMain: live streams (0), an archive of Vimeo
 * videos (1) and VR courses (2). InitMainData hides every panel, shows the chosen one and starts
 * that panel's loader. Live and archive videos play in a Vuplex canvas web view. Watching a live
 * stream also joins a chat room through RoomManager, and that room's ready event puts the chat
 * beside the video. Picking a VR course saves its course info, starts downloading its 360 images
 * and connects to a game room as a spectator; OnGameRoomReady then stores the garage choices and
 * loads GameScene. RuntimeData.courseInfo and LoadingPanel are shared and rewritten by several of
 * these paths.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Collections.Concurrent;
using System.Linq;
using Newtonsoft.Json;
using static Networking.Api;
using UniRx;
using UniRx.Async;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Vuplex.WebView;
using Newtonsoft.Json.Linq;
using Vimeo;
using Object = UnityEngine.Object;
using Zenject;
using Application = UnityEngine.Application;
using DateTime = System.DateTime;
using EventArgs = System.EventArgs;
using Random = UnityEngine.Random;
using jp.co.galvivio.Application.RoomManagement;
#pragma warning disable CS4014
/// <summary>
/// 1. Join Live Room for Menu display
/// 2. Connect Game Room for join a specific courseInfo while watching
/// </summary>
public class LivestreamController : MonoBehaviour
{
    /// <summary>
    /// Set by InitVideoVimeoData once the archive list is non-empty. Serialized, so its starting
    /// value comes from the scene.
    /// </summary>
    [SerializeField]
    private bool IsVideoVimeoDataLoaded;
    
    public void SetCanvasWebViewVisible(bool visible)
    {
        
    }
    /// <summary>
    /// When st is true and a video list is given, hands the list, its video/thumbnail pairs and the
    /// title df to detailVimeo, builds it, and hides every main panel. When st is false it only
    /// hides the detail panel and leaves the panels as they are. The live and archive buttons call
    /// it with false, so switching tabs closes an open detail. Every call resets
    /// SoundManager.isStop to false.
    /// </summary>
    public void ShowDetail(bool st,List<VimeoVideo> video = null,string df = null, List<KeyValuePair<VimeoVideo, string>> list = null)
    {
        SoundManager.Instance.isStop = false ;
        detailVimeo.gameObject.SetActive(st);
        if(st && video != null)
        {
            detailVimeo.VideoLink = list;
            detailVimeo.EventVideos = video;
            detailVimeo.InitVimeo(video, df);
            foreach (var item in listMain)
            {
                item.SetActive(false);
            }
        }
    }
    // Update is called once per frame
    void Update()
    {
        // Checked every frame on any screen. SendChatToServer ignores blank input, so Enter only
        // sends when the chat field holds text.
        if(Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
        {
            SendChatToServer();
        }
        // On Android the back key arrives as Escape. Releasing it goes back one level: from a
        // playing video to the last panel, otherwise to TopScene.
        if(Application.platform == RuntimePlatform.Android)
        {
            if(Input.GetKeyUp(KeyCode.Escape))
            {
                BacktoTopScene();
            }
        }
    }

    /// <summary>
    /// Binds one row of the event scroll. MyIndex indexes both EventThumbnail and EventVideos, so
    /// the two lists must stay parallel and be at least as long as the row count. No load callback
    /// is passed, so these rows do not touch the loading counter.
    /// </summary>
    protected  virtual void CreateOneVimeoEventVideo(UIScrollItemBase item)
    {
        ItemListVimeo oneitem = (ItemListVimeo)item;
        int index = oneitem.MyIndex;
        oneitem.SetupVimeoItem(EventThumbnail[index], EventVideos[index].name, null);
    }

    /// <summary>
    /// Detail rows show only the name of the paired video. The thumbnail argument is an empty
    /// string.
    /// </summary>
    protected virtual void CreateOneVimeoDetailEventVideo(UIScrollItemBase item)
    {
        ItemListVimeo oneitem = (ItemListVimeo)item;
        int index = oneitem.MyIndex;
        oneitem.SetupVimeoItem("", dicEventVideos[index].Key.name, null);
    }

    /// <summary>
    /// Users without premium get the subscription popup instead of playback. Name and description
    /// are copied only when they are neither empty nor the literal text "null"; otherwise the
    /// previous title and description stay on screen. The video's Vimeo id then goes to
    /// OnClickVideo with islive false, which builds the player URL from it.
    /// </summary>
    protected virtual void ClickOneVimeoEventVideo(int index)
    {
        if (!RuntimeData.isPremium)
        {
            UnlockVideoFeature();
            return;
        }
        HideAllMenu();
        if (!string.IsNullOrEmpty(EventVideos[index].name) &&
            string.Compare(EventVideos[index].name, "null") != 0)
        {
            VideoTitle.text = EventVideos[index].name;
        }
        if (!string.IsNullOrEmpty(EventVideos[index].description) &&
            string.Compare(EventVideos[index].description, "null") != 0)
        {
            VideoDes.text = EventVideos[index].description;
        } 
        OnClickVideo(EventVideos[index].id, false);
        SoundManager.Instance.StopBackgroundMusic();
    }

    /// <summary>
    /// id is a Vimeo video id, not a list index. No premium check is made on this path.
    /// </summary>
    public void OnClickVimeoCate(int id) 
    {
        OnClickVideo(id, false);
        SoundManager.Instance.StopBackgroundMusic();
    }

    /// <summary>
    /// Documentary counterpart of CreateOneVimeoEventVideo. DocThumbnail and DocumentaryVideos must
    /// stay parallel in the same way.
    /// </summary>
    protected virtual void CreateOneVimeoDocVideo(UIScrollItemBase item)
    {
        ItemListVimeo oneitem = (ItemListVimeo)item;
        int index = oneitem.MyIndex;
        oneitem.SetupVimeoItem(DocThumbnail[index], DocumentaryVideos[index].name, null);
    }

    protected virtual void CreateOneVimeoDetailDocVideo(UIScrollItemBase item)
    {
        ItemListVimeo oneitem = (ItemListVimeo)item;
        int index = oneitem.MyIndex;
        oneitem.SetupVimeoItem("", dicDocVideos[index].Key.name, null);
    }

    /// <summary>
    /// Same flow as ClickOneVimeoEventVideo, reading DocumentaryVideos. For users without premium
    /// it opens UnlockLiveFeature, whose purchase callback clicks liveButton.
    /// </summary>
    protected virtual void ClickOneVimeoDocVideo(int index)
    {
        if (!RuntimeData.isPremium)
        {
            UnlockLiveFeature();
            return;
        }
        HideAllMenu();
        if (!string.IsNullOrEmpty(DocumentaryVideos[index].name) &&
            string.Compare(DocumentaryVideos[index].name, "null") != 0)
        {
            VideoTitle.text = DocumentaryVideos[index].name;
        }
        if (!string.IsNullOrEmpty(DocumentaryVideos[index].description) &&
            string.Compare(DocumentaryVideos[index].description, "null") != 0)
        {
            VideoDes.text = DocumentaryVideos[index].description;
        }
        OnClickVideo(DocumentaryVideos[index].id, false);
        SoundManager.Instance.StopBackgroundMusic();
    }

    /// <summary>
    /// Each row reports when its thumbnail finishes loading. When the count reaches the scroll's
    /// item count, the loading panel closes. InitVideoData resets loadedLiveVideo to 0 just before
    /// Initialize, so a rebuilt list counts from zero.
    /// </summary>
    protected virtual void CreateOneVideo(UIScrollItemBase item)
    {
        ItemListVimeo oneitem = (ItemListVimeo)item;
        int index = oneitem.MyIndex;
        oneitem.SetupVimeoItem(ListVideos[index].thumbnail, ListVideos[index].title, () =>
        {
            loadedLiveVideo++;
            if (loadedLiveVideo == scrollLive.ListItems.Count)
            {
                LoadingPanel.SetActive(false);
            }
        });
    }

    /// <summary>
    /// index points into ListVideos, the streams that are live now, not into Videos.data. The load
    /// runs without being awaited, so background music stops right away.
    /// </summary>
    protected virtual void ClickOneVideo(int index)
    {
        HideAllMenu();
        OnClickVideoLive(index, true).Forget();
        SoundManager.Instance.StopBackgroundMusic();
    }

    /// <summary>
    /// Waits until the web view exists, then loads about:blank to end playback. It also clears the
    /// injected page-load scripts, so the blank page and later pages start without them.
    /// </summary>
    protected virtual async UniTask StopWebview()
    {
        await canvasWebViewPrefab.WaitUntilInitialized();
        canvasWebViewPrefab.WebView.LoadUrl("about:blank");
        canvasWebViewPrefab.WebView.PageLoadScripts.Clear();
        Debug.Log("<color=maroon>CLEAN WEBVIEW</color>");
    }
    /// <summary>
    /// Sets the zoom flag before awaiting, then subscribes one handler to messages posted from page
    /// scripts. "fullScreenChanged" toggles zoom each time it arrives. "fullScreenFirstChanged"
    /// toggles it only while isFirstFullScreen is still true, so only once. Start calls this once,
    /// so one handler serves the web view for its whole life.
    /// </summary>
    protected virtual async UniTask initWebViewListener()
    {
        GetComponent<UIZoomScreen>().isZoomOut = true;
        await canvasWebViewPrefab.WaitUntilInitialized();
        canvasWebViewPrefab.WebView.MessageEmitted += (sender, eventArgs) =>
            {
                if (eventArgs.Value == "fullScreenChanged")
                {
                    Debug.Log("<color=cyan>fullScreenChanged</color>");
                    GetComponent<UIZoomScreen>().ZoomScreen();
                }
                else if (eventArgs.Value == "fullScreenFirstChanged" && isFirstFullScreen)
                {
                    isFirstFullScreen = false;
                    Debug.Log("<color=cyan>fullScreenFirstChanged</color>");
                    GetComponent<UIZoomScreen>().ZoomScreen();
                }
            };
    }
    /// <summary>
    /// With islive true, videoIndex indexes Videos.data, all fetched live entries. With islive
    /// false it is a Vimeo id appended to the player URL prefix. Vimeo playback finishes the layout
    /// at once; live playback leaves the loading panel up until the chat room is ready.
    /// </summary>
    protected virtual async UniTask OnClickVideo(int videoIndex,bool islive)
    {
        SleepPreventer.PreventSleep();
        LoadingPanel.SetActive(true);
        WatchVideoScreen.SetActive(true);
        MainMenu.SetActive(false);
        VimeoScreen.SetActive(true);
        isWatchLive = islive;
        string validUrl = "about:blank";
        if (islive)
        {
            validUrl = Videos.data[videoIndex].url;
        }
        else
        {
            validUrl = "https://player.vimeo.com/video/" + videoIndex;
        }
        Debug.Log("Loading: " + validUrl);
        // Any URL that does not parse as absolute, or whose scheme is not http or https, becomes
        // about:blank. For example, an empty or relative live URL loads a blank page.
        if (!Uri.TryCreate(validUrl, UriKind.Absolute, out var uriResult) ||
            (uriResult.Scheme != Uri.UriSchemeHttp && uriResult.Scheme != Uri.UriSchemeHttps))
        {
            validUrl = "about:blank";
        }
        // Clearing before adding stops repeated plays from stacking fullscreenchange listeners.
        // The script is added before LoadUrl so it applies to this page, and it posts
        // fullScreenChanged for the handler set up in initWebViewListener.
        await canvasWebViewPrefab.WaitUntilInitialized();
        canvasWebViewPrefab.WebView.PageLoadScripts.Clear();
        canvasWebViewPrefab.WebView.PageLoadScripts.Add(@"document.addEventListener('fullscreenchange', ()=>{
            window.vuplex.postMessage('fullScreenChanged');
        });");
        canvasWebViewPrefab.WebView.LoadUrl(validUrl);
        
        // Live playback keeps the loading panel until OnLiveChatReady lays out video and chat.
        // Archive playback stretches the video box over its whole parent, hides the chat and
        // closes the loading panel here.
        if (islive) // Join chat experience
        {
            JoinChatRoom(Videos.data[videoIndex].id);
        }
        else
        {
            VideoBox.pivot = new Vector2(0.5f, 0.5f);
            VideoBox.anchorMin = Vector2.zero;
            VideoBox.anchorMax = Vector2.one;
            ChatBox.gameObject.SetActive(false);
            LoadingPanel.SetActive(false);
        }

    }
    
    /// <summary>
    /// Same steps as OnClickVideo, except that the live index reads ListVideos. This matches the
    /// rows of scrollLive and the index 0 used by btnWatchLive.
    /// </summary>
    protected virtual async UniTask OnClickVideoLive(int videoIndex,bool islive)
    {
        SleepPreventer.PreventSleep();
        LoadingPanel.SetActive(true);
        WatchVideoScreen.SetActive(true);
        MainMenu.SetActive(false);
        VimeoScreen.SetActive(true);
        isWatchLive = islive;
        string validUrl = "about:blank";
        if (islive)
        {
            validUrl = ListVideos[videoIndex].url;
        }
        else
        {
            validUrl = "https://player.vimeo.com/video/" + videoIndex;
        }
        Debug.Log("Loading: " + validUrl);
        if (!Uri.TryCreate(validUrl, UriKind.Absolute, out var uriResult) ||
            (uriResult.Scheme != Uri.UriSchemeHttp && uriResult.Scheme != Uri.UriSchemeHttps))
        {
            validUrl = "about:blank";
        }
        await canvasWebViewPrefab.WaitUntilInitialized();
        canvasWebViewPrefab.WebView.PageLoadScripts.Clear();
        canvasWebViewPrefab.WebView.PageLoadScripts.Add(@"document.addEventListener('fullscreenchange',()=>{
        window.vuplex.postMessage('fullScreenChanged');
        });");
        canvasWebViewPrefab.WebView.LoadUrl(validUrl);
        
        if (islive) // Join chat experience
        {
            JoinChatRoom(ListVideos[videoIndex].id);
        }
        else
        {
            VideoBox.pivot = new Vector2(0.5f, 0.5f);
            VideoBox.anchorMin = Vector2.zero;
            VideoBox.anchorMax = Vector2.one;
            ChatBox.gameObject.SetActive(false);
            LoadingPanel.SetActive(false);
        }

    }
    [SerializeField]
    private VimeoVideoController VimeoControl;
    /// <summary>
    /// Fetches all live entries, then makes three passes over them. The first collects upcoming
    /// entries, the second picks the soonest of those for the featured block, and the third
    /// collects entries live right now for the scroll list.
    /// </summary>
    protected async UniTask InitVideoData()
    {
        LoadingPanel.SetActive(true);
        Debug.Log("Get live videos from server");
        liveData Response = await Live.GetLiveVideos();
        Videos = Response; 
        // With no entries, the placeholder shows and the thumbnail and overview sections hide. The
        // upcoming and live-title blocks start hidden and reappear only when their lists are
        // non-empty. The parent chains climb a fixed number of levels, so the scene hierarchy must
        // keep that depth.
        NovideoPlaceholder.SetActive(Videos.data.Length==0);
        ThumbnailImage.transform.parent.parent.gameObject.SetActive(Videos.data.Length!=0);
        OverviewText.transform.parent.parent.gameObject.SetActive(Videos.data.Length!=0);
        upcomingTime.transform.parent.gameObject.SetActive(false);
        LiveTitle.transform.parent.parent.parent.parent.gameObject.SetActive(false);
        if (Videos.data.Length != 0)
        {
            UpcomingVideoList.Clear();
            // An entry is upcoming when its notify time has passed but its start time has not. For
            // example, with notify at 9:00, start at 10:00 and now at 9:30, it is added; from
            // 10:00 on it is not.
            for (int i = 0; i < Videos.data.Length; i++)
            {
                if (DateTime.Compare(WorldTimeAPI.Instance.ParseDateTime(Videos.data[i].notifyTime),
                        WorldTimeAPI.Instance.GetCurrentDateTime()) < 0 &&
                    DateTime.Compare(WorldTimeAPI.Instance.GetCurrentDateTime(),
                        WorldTimeAPI.Instance.ParseDateTime(Videos.data[i].startTime)) < 0)
                {
                    UpcomingVideoList.Add(Videos.data[i]);
                }
            }

            // Starts from the first upcoming entry and keeps any with an earlier start, so starts
            // of 11:00, 10:30 and 12:00 select 10:30. The other two conditions repeat the upcoming
            // test.
            if (UpcomingVideoList.Count != 0)
            {
                UpcomingVideo = UpcomingVideoList[0];
                foreach (var VARIABLE in UpcomingVideoList)
                {
                    if (DateTime.Compare(WorldTimeAPI.Instance.ParseDateTime(VARIABLE.startTime),
                            WorldTimeAPI.Instance.GetCurrentDateTime()) >= 0 &&
                        DateTime.Compare(DateTime.Parse(VARIABLE.startTime), DateTime.Parse(UpcomingVideo.startTime)) < 0 && DateTime.Compare(WorldTimeAPI.Instance.ParseDateTime(VARIABLE.notifyTime), WorldTimeAPI.Instance.GetCurrentDateTime())<0)
                    {
                        UpcomingVideo = VARIABLE;
                    }
                }
                SetupFocusVideo(UpcomingVideo.notifyImageUrl, UpcomingVideo.title, DateTime.Parse(UpcomingVideo.startTime));
                upcomingTime.transform.parent.gameObject.SetActive(true);
            }
            else
            {
                upcomingTime.transform.parent.gameObject.SetActive(false);
            }
            
            // Live now means start < now < end. The upcoming test needs now < start, so no entry
            // can be in both lists.
            ListVideos.Clear();
            for (int i = 0; i < Videos.data.Length; i++)
            {
                Debug.LogWarning($"Video: {Videos.data[i].title}, Status: {Videos.data[i].status}, con: {string.Compare(Videos.data[i].status,VideoStatus.LIVE) == 0} , test {WorldTimeAPI.Instance.GetCurrentDateTime()} {Videos.data[i].startTime} {Videos.data[i].endTime} ");
                Debug.LogWarning($"Test{Videos.data[i].id} {DateTime.Parse(Videos.data[i].notifyTime)}");
                if (DateTime.Compare(WorldTimeAPI.Instance.ParseDateTime(Videos.data[i].startTime), WorldTimeAPI.Instance.GetCurrentDateTime()) < 0 &&
                    DateTime.Compare(WorldTimeAPI.Instance.GetCurrentDateTime(), WorldTimeAPI.Instance.ParseDateTime(Videos.data[i].endTime)) < 0)
                {
                    ListVideos.Add(Videos.data[i]);
                }
            }

            foreach (var VARIABLE in ListVideos)
            {
                Debug.LogWarning("Video: " + VARIABLE.url);
            }

            ListLivePlaceHolder.SetActive(ListVideos.Count == 0);
            LiveTitle.transform.parent.parent.parent.parent.gameObject.SetActive(ListVideos.Count!=0);
            // The first live entry fills the featured block. Old btnWatchLive listeners are
            // removed first, so each reload leaves exactly one. That listener checks premium and
            // plays index 0 of ListVideos.
            if (ListVideos.Count != 0)
            {
                LiveTitle.text = ListVideos[0].title;
                LiveDes.text = ListVideos[0].overview;
                LiveThumbnail.GetComponent<LoadOnlineImageToCanvas>().SetImage(ListVideos[0].thumbnail);
                btnWatchLive.onClick.RemoveAllListeners();
                btnWatchLive.onClick.AddListener(() =>
                {
                    if (!RuntimeData.isPremium)
                    {
                        UnlockLiveFeature();
                        return;
                    }
                    HideAllMenu();
                    VideoTitle.text = ListVideos[0].title;
                    VideoDes.text = ListVideos[0].overview;
                    OnClickVideoLive(0,true).Forget();
                    SoundManager.Instance.StopBackgroundMusic();
                });
                // The scroll only needs as many rows as there are videos, so it gets one empty
                // ItemDataBase per live entry. CreateOneVideo then binds each row by MyIndex.
                var syncData = new List<ItemDataBase>();
                foreach (var VARIABLE in ListVideos)
                {
                    syncData.Add(new ItemDataBase());
                }

                loadedLiveVideo = 0;
                scrollLive.Initialize(syncData);
            }
        }
        // This is the only place the panel closes when no thumbnails will load. Otherwise the
        // counter in CreateOneVideo closes it.
        if (Videos.data.Length == 0 || ListVideos.Count == 0)
        {
            LoadingPanel.SetActive(false);
        }

    }
    
    /// <summary>
    /// async void, so InitMainData cannot await it. It waits until TopSceneManager exists and
    /// reports its videos loaded. It uses RuntimeData's lists only when the copy taken in Start is
    /// missing or empty. When the archive is still empty, the loading panel is closed here.
    /// </summary>
    private async void InitVideoVimeoData()
    {
        Debug.Log("INIT LIST VIDEO VIMEO");   
        // Runs until a non-empty archive has been built once. Later visits to the archive tab reuse
        // what was built then.
        if(IsVideoVimeoDataLoaded)
            return;
        if(LoadingPanel)
            LoadingPanel.SetActive(true);
        await UniTask.WaitUntil(() => SingletonMonoBehaviour<TopSceneManager>.Instance && SingletonMonoBehaviour<TopSceneManager>.Instance.IsVideoLoaded);
        if (_archiveVideos == null || _archiveVideos.Count == 0)
        {
            _archiveVideos = RuntimeData.ArchiveVideos;
            _archiveThumbnail = RuntimeData.ArchiveThumbnail;
        }
        GenData();
        IsVideoVimeoDataLoaded = _archiveVideos != null && _archiveVideos.Count != 0;
        if (!IsVideoVimeoDataLoaded && LoadingPanel)
            LoadingPanel.SetActive(false);
    }

    /// <summary>
    /// Returns without changes when the archive is null or empty. Otherwise it clears the four
    /// per-category lists and gives the archive and its thumbnails to cateVimeo to build the
    /// category view, then closes the loading panel.
    /// </summary>
    private void GenData()
    {
        Debug.Log("GEN VIDEO DATA");
        if (_archiveVideos == null) return;
        if (_archiveVideos.Count == 0) return;
        EventVideos.Clear();
        DocumentaryVideos.Clear();
        EventThumbnail.Clear();
        DocThumbnail.Clear();
        if (cateVimeo != null)
        {
            cateVimeo.listVimeo = _archiveVideos;
            cateVimeo.listThumbVimeo = _archiveThumbnail;
            cateVimeo.GenVimeo();
        }
        LoadingPanel.SetActive(false);
    }
    /// <summary>
    /// Destroys the previous course elements and fetches the course list; a null response becomes
    /// an empty list. It creates one element per course and counts image callbacks to close the
    /// loading panel. It then fills in each element's course info.
    /// </summary>
    protected async UniTask InitVideoVRData()
    {
        int loadedContents = 0;
        LoadingPanel.SetActive(true);
        foreach (var item in listContent)
        {
            Destroy(item);
        }
        listContent.Clear();
        Debug.Log("Get live videos from server");
        var listCourseResponse = await PlayMode.GetVRCourse();
        if(listCourseResponse != null)
        {
            listCourse = new List<Course>(listCourseResponse);
        }
        else
        {
            listCourse = new List<Course>();
        }
        foreach (var item in listCourse)
        {
            listContent.Add(Instantiate(prefabVRContent, content.transform));
            var load = listContent[listContent.Count - 1].GetComponent<VRContentElement>();
            // An imageUrl of exactly "1" is replaced by a fixed fallback image address. Any other
            // value, empty included, is used as given.
            var tex = item.imageUrl!="1"? item.imageUrl :"https://images.unsplash.com/photo-1499233983070-99a5f004e720?ixlib=rb-4.0.3&ixid=MnwxMjA3fDB8MHxwaG90by1wYWdlfHx8fGVufDB8fHx8&auto=format&fit=crop&w=1470&q=80";
            StartLoadingPhoto(tex, load, () =>
            {
                loadedContents++;
                if (loadedContents == listCourse.Count)
                {
                    LoadingPanel.SetActive(false);
                }
            });
            load.SetInfor(item.name+"\n"+item.overview);
            // The element's position is looked up with IndexOf at click time. It matches the
            // listCourse index because both lists are built in the same order.
            load.downloadSource.onClick.AddListener(() => ShowDownLoad(listContent.IndexOf(load.gameObject)));
            // Clicks are ignored until LoadCourse has filled in this element's course. The course
            // then becomes RuntimeData.courseInfo, which joinRoom reads.
            load.join.onClick.AddListener(() =>
            {
                if (load.course == null) return;
                RuntimeData.courseInfo = load.course;
                Debug.LogWarning("<color=red>joinRoom</color>");
                joinRoom();
            });
        }
        // With no courses, no image callback will ever run, so the panel is closed here.
        if (listCourse.Count == 0)
        {
            LoadingPanel.SetActive(false);
        }

        // Course info is downloaded one course at a time. Until this loop reaches an element, its
        // index keeps its default and its course is unset. The download and join listeners read
        // the course at click time, not at creation.
        for (var i = 0; i < listContent.Count; i++)
        {
            var load = listContent[i].GetComponent<VRContentElement>();
            load.index = i;
            load.course = await LoadCourse(i);
        }
    }

    /// <summary>
    /// Yes/no popup. Yes buys the first entry of RuntimeData.subscriptionPlans, and the purchase
    /// callback clicks liveButton, which runs that button's listeners.
    /// </summary>
    private void UnlockLiveFeature()
    {
        UIPopupManager.CreatePopupByName<UIPopupYesNo>("PopupYesNo", "サブスクリプション購入により、全てのコースのライドが可能となります。購入しますか？",() =>
        {
            SingletonMonoBehaviour<IAPManager>.Instance.BuySubscription(RuntimeData.subscriptionPlans[0],subscriptionId =>
            {
                liveButton.onClick?.Invoke();
            });
        }).SetTitle("課金　¥ 1,000円/月（サブスク）");
    }
    
    /// <summary>
    /// Same popup and purchase; the purchase callback clicks ArchiveButton instead.
    /// </summary>
    private void UnlockVideoFeature()
    {
        UIPopupManager.CreatePopupByName<UIPopupYesNo>("PopupYesNo", "サブスクリプション購入により、全てのコースのライドが可能となります。購入しますか？",() =>
        {
            SingletonMonoBehaviour<IAPManager>.Instance.BuySubscription(RuntimeData.subscriptionPlans[0],subscriptionId =>
            {
                ArchiveButton.onClick?.Invoke();
            });
        }).SetTitle("課金　¥ 1,000円/月（サブスク）");
    }
    
    /// <summary>
    /// Downloads the course map from mapUrl, then overwrites name, overview, id and stream video
    /// with the values from the course list. RuntimeData.courseInfo is set as a side effect, so
    /// after the loop it holds the last course loaded until a join click replaces it.
    /// </summary>
    protected async UniTask<CourseInfo> LoadCourse(int index)
    {
        RuntimeData.courseInfo = await DownloadCourseInfoVR(listCourse[index].mapUrl);
        Debug.LogError(JsonUtility.ToJson(RuntimeData.courseInfo));
        RuntimeData.courseInfo.Name = listCourse[index].name;
        RuntimeData.courseInfo.Overview = listCourse[index].overview;
        RuntimeData.courseInfo.ID = listCourse[index].id.ToString();
        RuntimeData.courseInfo.StreamVideo = listCourse[index].streamVideo;
        return RuntimeData.courseInfo;
    }

    /// <summary>
    /// Awaits the web request observable, parses its text with JsonUtility into CourseData, and
    /// returns its CourseInfo, or null when parsing gives null.
    /// </summary>
    protected async UniTask<CourseInfo> DownloadCourseInfoVR(string url)
    {
        var task = ObservableUnityWebRequest.GetAsObservable(url).GetAwaiter();
        await task;

        var data = JsonUtility.FromJson<CourseData>(task.GetResult());

        if(data!=null)
            return data.CourseInfo;
        return null;
    }
    /// <summary>
    /// Returns silently when this element's course has not loaded yet. The course's resolutions are
    /// copied into a list, empty when the listing has none, before the download screen is set up
    /// and faded in.
    /// </summary>
    private void ShowDownLoad(int index)
    {
        var course = listContent[index].GetComponent<VRContentElement>().course;
        if (course == null) return;
        course.listResolution = listCourse[index].resolutions != null
                                    ? listCourse[index].resolutions.ToList()
                                    : new List<Resolution>();
        downloadScreen.SetupScreen(course);
        StartCoroutine(FadeController.Instance.ScreenFadeIn(downloadScreen.gameObject, 0f, null));
    }
    public void StartLoadingPhoto(string url, VRContentElement sp,Action callback = null)
    {
        StartCoroutine(LoadPhoto(url, sp, callback));
    }

    /// <summary>
    /// Each image load reports back once. If the loader calls back, callback runs whether or not a
    /// sprite arrived, and an empty url calls it at once, so the counter in InitVideoVRData keeps
    /// moving. The coroutine itself only yields one frame.
    /// </summary>
    IEnumerator LoadPhoto(string url,VRContentElement vrc, Action callback =null)
    {
        if (!string.IsNullOrEmpty(url))
        {
            SingletonMonoBehaviour<DownloadImageManager>.Instance.LoadImage(url, delegate (Sprite imgSprite, object[] @params)
            {
                if (imgSprite != null)
                {
                    vrc.SetImage(imgSprite);
                    callback?.Invoke();
                }
                else
                {
                    callback?.Invoke();
                }
            }, CacheType.Temp);
        }
        else
        {
            callback?.Invoke();
        }
        yield return null;
    }

    /// <summary>
    /// The thumbnail is replaced only for a non-empty URL; otherwise the previous image stays.
    /// Month, day, hour and minute are zero-padded: month 3, day 5 and 9:07 give ".03.05" and
    /// "09:07 start".
    /// </summary>
    void SetupFocusVideo(string thumbnailURL ,string title, DateTime startDate)
    {
        if (!string.IsNullOrEmpty(thumbnailURL))
        {
            upcomingThumbnail.GetComponent<LoadOnlineImageToCanvas>().SetImage(thumbnailURL);
        }
        upcomingTitle.text = title;
       upcomingDate.text = $"{startDate.Year}.{startDate.Month.ToString("00")}.{startDate.Day.ToString("00")}";
       upcomingTime.text = $"{startDate.Hour.ToString("00")}:{startDate.Minute.ToString("00")} start";
    }

    
    /// <summary>
    /// Whitespace-only input is ignored. After sending, the field is cleared and refocused, so the
    /// user can keep typing without clicking.
    /// </summary>
    private void SendChatToServer()
    {
        if (string.IsNullOrWhiteSpace(ChatContents.text))
            return;
        RoomManager.Instance.LiveRoom.Send("sendChat", new ContentMsg<string>(ChatContents.text));
        ChatContents.text = string.Empty;
        ChatContents.Select();
        ChatContents.ActivateInputField();
    }

    /// <summary>
    /// While a video is playing, this returns to the panel recorded in indexCurWatch by the last
    /// InitMainData.
    /// </summary>
    private void BacktoTopScene()
    {
        if (WatchVideoScreen.activeSelf)
        {
            InitMainData(indexCurWatch);
        }
        else
        {
            SoundManager.Instance.PlayBackgroundMusic(0);
            SoundManager.Instance.isStop = false;
            SceneManager.LoadScene("TopScene");
        }
    }
    
    /// <summary>
    /// Leaves the chat room only if OnLiveChatReady marked it joined, and clears the shown
    /// messages. Background track 4 restarts only when no clip is loaded, and isStop is reset only
    /// when isDefault is false.
    /// </summary>
    private void BackToMainMenu()
    {
        if (isOnChat)
        {
            RoomManager.LeaveChat();
            isOnChat = false;
            FindObjectOfType<LivechatManager>().ClearChat();
        }
        if (SoundManager.Instance.MusicSource.clip == null)
        {
            SoundManager.Instance.PlayBackgroundMusic(4);
        }
        if (!SoundManager.Instance.isDefault)
        {
            SoundManager.Instance.isStop = false;
        }

    }
    /// <summary>
    /// Sends the user's nickname, id and icon with the stream's id. Joining completes through
    /// RoomManager.OnLiveRoomReady, which calls OnLiveChatReady.
    /// </summary>
    private void JoinChatRoom(int liveId)
    {
        var chatConfig = new Dictionary<string, object>();
        chatConfig.Add("name", RuntimeData.user.info.nickname);
        chatConfig.Add("userId", RuntimeData.user.info.userId);
        chatConfig.Add("iconId", RuntimeData.user.info.iconId);
        chatConfig.Add("liveId", liveId);
        RoomManager.QuickConnect("LIVE_CHAT_ROOM", chatConfig, Room.LIVE_ROOM);
    }
    
    /// <summary>
    /// Gives the video about the left three quarters of the width and shows the chat. It closes the
    /// loading panel left open by the live playback path.
    /// </summary>
    private void OnLiveChatReady()
    {
        Debug.Log("Chat Room Joined");
        isOnChat = true;
        VideoBox.pivot = new Vector2(0.5f, 0.5f);
        VideoBox.anchorMin = Vector2.zero;
        VideoBox.anchorMax = new Vector2(0.7460001f, 1.0f);
        ChatBox.gameObject.SetActive(true);
        LoadingPanel.SetActive(false);
    }

    //Receive chat live 
    private void OnReceivedLiveChat(ChatMessage chatMessage)
    {
        // Sent a chat successful will receive msg from server
        FindObjectOfType<LivechatManager>().SendLiveChat(chatMessage);
    }
    /// <summary>
    /// RoomManager.OnLiveRoomReady is static and outlives this object, so the handler is removed
    /// here. The chat handler is removed only while the room manager and its room still exist.
    /// </summary>
    private void OnDestroy()
    {
        if(_roomManager && _roomManager.LiveRoom != null)
        {
            _roomManager.LiveRoom.OnReceivedChat -= OnReceivedLiveChat;
        }
        RoomManager.OnLiveRoomReady -= OnLiveChatReady;
    }

    /// <summary>
    /// Leaves the current video first: allows sleep, blanks the web view, leaves chat and resets
    /// the expand button, searching inactive objects too. It then shows only listMain[index] and
    /// starts that panel's loader. Indexes 0, 1 and 2 have loaders; any other index only shows its
    /// panel.
    /// </summary>
    public void InitMainData(int index)
    {
        SleepPreventer.AllowSleep();
        StopWebview().Forget();
        BackToMainMenu();
        LoadingPanel.SetActive(false);
        FindObjectOfType<ExpandButton>(true).ResetValue();
        HideAllMenu();
        indexCurWatch = index;
        listMain[index].SetActive(true);
        if (index == 0)
        {
            InitVideoData().Forget();
        }
        else if (index == 1)
        {
            InitVideoVimeoData();
        }
        else if (index == 2)
        {
            InitVideoVRData().Forget();
        }
    }
    
    /// <summary>
    /// Hides the detail panel as well, so no list view stays on top of a playing video.
    /// </summary>
    public void HideAllMenu()
    {
        for (int i = 0; i < listMain.Count; i++)
        {
            listMain[i].SetActive(false);
        }
        detailVimeo.gameObject.SetActive(false);
    }

    #region LIVESTREAM
    /// <summary>
    /// Entries whose notify time has passed but whose start time has not. Rebuilt on each
    /// InitVideoData.
    /// </summary>
    List<videoLive> UpcomingVideoList = new List<videoLive>();
    /// <summary>
    /// -1 until the first InitMainData. The back key uses it to return to the last panel.
    /// </summary>
    int indexCurWatch = -1;
    /// <summary>
    /// Entries between start and end time. Row n of scrollLive and index n of OnClickVideoLive both
    /// refer to element n.
    /// </summary>
    public List<videoLive> ListVideos = new List<videoLive>();
    #endregion
    #region SCREEN METHOD
    [Header("Main Sections")]
    [SerializeField] private GameObject MainMenu;
    [SerializeField] private GameObject WatchVideoScreen;
    [SerializeField] private GameObject LoadingPanel;
    [SerializeField] private RectTransform loadingPanelPlaceHolder;
    #endregion
    #region UI COMPONENTS
    [Header("UI Components")]
    [SerializeField] private GameObject LiveLogo;
   
    [SerializeField] private Image ThumbnailImage;
    [SerializeField] private Text OverviewText;
    [SerializeField] protected UIScrollBase scrollVideo;
    [SerializeField] protected UIScrollBase scrollVideo2;
    [SerializeField] protected UIScrollBase scrollLive;
    [SerializeField] private CanvasWebViewPrefab canvasWebViewPrefab;
    [SerializeField] private GameObject NovideoPlaceholder;
    #endregion

    #region Direct Buttons UI
    [Header("Direct Buttons UI")]
    [SerializeField] private Button BackToTop;
    [SerializeField] private Button btnBackToTop;
    [SerializeField] private Button WatchMainVideo;
    [SerializeField] private Button liveButton;
    [SerializeField] private Button ArchiveButton;
    [SerializeField] private Button VRButton;
    #endregion 

    #region Chat UI
    [Header("Chat UI")]
    [SerializeField] private Button BtnSendChat;
    [SerializeField] private InputField ChatContents;
    [SerializeField] private Button btnHideChat;
    [SerializeField] private Button btnShowChat;
    [SerializeField] private Button BtnStopWatching;
    [SerializeField] private Button btnCloseChat;
    #endregion

    #region Video UI Components
    [Header("Video UI Components")]
    [SerializeField] private RectTransform VideoBox;
    [SerializeField] private RectTransform ChatBox;
    [SerializeField] private GameObject VimeoScreen;
    [SerializeField] private GameObject VideoRenderer;
    [SerializeField] private GameObject RightPanelBtn;
    [SerializeField] private Text VideoTitle;
    [SerializeField] private Text VideoDes;
    #endregion

    #region Main Navigation
    [Header("Main Navigation")]
    [SerializeField] private List<GameObject> listMain;
    #endregion

    #region Infor Player
    [Header("Infor Player")]
    [SerializeField] private Text txtNickname;
    [SerializeField] private Image imgIcon;
    [SerializeField] private Text point;
    [SerializeField] private Image rankImage;
    #endregion

    #region VR_MODE
    [Header("VR")]
    [SerializeField] private GameObject prefabVRContent;
    [SerializeField] private Transform content;
    #endregion
    
    
    
    #region NEW VR MODE
    [SerializeField]
    private List<Course> listCourse;
    [SerializeField]
    private List<GameObject> listContent;
    [SerializeField] protected DownloadScreen downloadScreen;
    #endregion

    #region Live_Streaming UI
    [Header("Livestream UI")]
    [SerializeField] private GameObject ListLivePlaceHolder;
    [SerializeField] private Image upcomingThumbnail;
    [SerializeField] private Text upcomingTitle;
    [SerializeField] private Text upcomingDate;
    [SerializeField] private Text upcomingTime;
    [SerializeField] private Image LiveThumbnail;
    [SerializeField] private Text LiveTitle;
    [SerializeField] private Text LiveDes;
    [SerializeField] private Button btnWatchLive;
    #endregion
    
    #region VIMEO_MODE
    public DetailCategoryVimeo detailVimeo;
    [SerializeField] private Button moreEvent;
    [SerializeField] private Button moreDocument;
    [SerializeField] private ControllCateVimeo cateVimeo;
    #endregion

    #region Private Variable
    private videoLive UpcomingVideo;
    private bool isOnChat;
    private liveData Videos;
    private Sprite sp;
    private bool isWatchLive;
    [Inject] private readonly RemoteResourceResolver remoteResourceResolver;
    [Inject] private readonly UserRankLevelResolver userRankLevelResolver;
    /// <summary>
    /// Lets "fullScreenFirstChanged" toggle zoom only once for the life of this object.
    /// </summary>
    private bool isFirstFullScreen = true;
    [SerializeField] private TextAsset _fullScreenScript;
    #endregion

    #region VIMEO_MODE
    /// <summary>
    /// EventVideos and EventThumbnail are indexed together by scroll rows, as are DocumentaryVideos
    /// and DocThumbnail.
    /// </summary>
    private List<VimeoVideo> EventVideos = new List<VimeoVideo>();
    private List<VimeoVideo> DocumentaryVideos = new List<VimeoVideo>();
    private List<string> EventThumbnail = new List<string>();
    private List<string> DocThumbnail = new List<string>();
    /// <summary>
    /// Video/thumbnail pairs handed to the detail panel. Detail rows read only the video's name
    /// from them.
    /// </summary>
    public List<KeyValuePair<VimeoVideo, string>> dicEventVideos = new List<KeyValuePair<VimeoVideo, string>>();
    public List<KeyValuePair<VimeoVideo, string>> dicDocVideos = new List<KeyValuePair<VimeoVideo, string>>();
    private RoomManager _roomManager;
    /// <summary>
    /// Taken from RuntimeData in Start, and refilled from it later when empty.
    /// </summary>
    private List<VimeoVideo> _archiveVideos;
    private List<string> _archiveThumbnail;
#endregion

    /// <summary>
    /// Number of live thumbnails finished since the last list build.
    /// </summary>
    private int loadedLiveVideo = 0;

    #region Methods

    private void Start()
    {
        SleepPreventer.AllowSleep();
        BackToTop.onClick.AddListener(BacktoTopScene);
        btnBackToTop.onClick.AddListener(BacktoTopScene);
        // Both subscriptions are removed in OnDestroy.
        RoomManager.OnLiveRoomReady += OnLiveChatReady;
        RightPanelBtn.SetActive(false);
        _roomManager = RoomManager.Instance;
        _roomManager.LiveRoom.OnReceivedChat += OnReceivedLiveChat;
        BtnSendChat.onClick.AddListener(SendChatToServer);
        // Hides the chat, centres the video between 13% and 87% of the width, and shows the button
        // that brings the chat back.
        btnCloseChat.onClick.AddListener(() =>
        {
            Debug.Log($"Execute javascript: Request full screen : {_fullScreenScript.text}");
            ChatBox.gameObject.SetActive(false);
            VideoBox.anchorMin = new Vector2(0.13f, 0.0f);
            VideoBox.anchorMax = new Vector2(0.87f, 1.0f);
            btnShowChat.gameObject.SetActive(true);
        });
        // Brings the chat back, with the video using the left 76% of the width.
        btnShowChat.onClick.AddListener(()=>
        {
            ChatBox.gameObject.SetActive(true);
            VideoBox.anchorMin = new Vector2(0f, 0.0f);
            VideoBox.anchorMax = new Vector2(0.76f, 1.0f);
            btnShowChat.gameObject.SetActive(false);
        });
        // Shares the close-chat behaviour by invoking that button's listeners.
        btnHideChat.onClick.AddListener(()=>
        {
            btnCloseChat.onClick.Invoke();
        });
        BtnStopWatching.onClick.AddListener(BackToMainMenu);
        SoundManager.Instance.PlayBackgroundMusic(4);
        detailVimeo.live = this;
        detailVimeo.VideoTitle = VideoTitle;
        detailVimeo.VideoDes = VideoDes;

        // Each scroll builds and handles rows through these delegates, which must be set before
        // the scroll is initialized.
        scrollVideo.OnCreateOneItem = new Action<UIScrollItemBase>(CreateOneVimeoEventVideo);
        scrollVideo.OnClickOneItem = new Action<int>(ClickOneVimeoEventVideo);

        scrollVideo2.OnCreateOneItem = new Action<UIScrollItemBase>(CreateOneVimeoDocVideo);
        scrollVideo2.OnClickOneItem = new Action<int>(ClickOneVimeoDocVideo);

        scrollLive.OnCreateOneItem = new Action<UIScrollItemBase>(CreateOneVideo);
        scrollLive.OnClickOneItem = new Action<int>(ClickOneVideo);
        liveButton.onClick.AddListener(()=>
        {
            ShowDetail(false);
        });
        ArchiveButton.onClick.AddListener(()=>
        {
            ShowDetail(false);
        });
        txtNickname.text = RuntimeData.user.info.nickname;
        remoteResourceResolver.AvatarIconProperty.Subscribe(icon =>
        {
            if (icon != null && imgIcon != null)
            {
                imgIcon.sprite = icon;
            }
        }, true);
        point.text = RuntimeData.user.info.point.ToString();
        // Clicking the archive button from code runs all its listeners, including
        // ShowDetail(false), so the screen opens on that tab.
        ArchiveButton.onClick?.Invoke();
        LoadingPanel.GetComponent<RectTransform>().sizeDelta = loadingPanelPlaceHolder.sizeDelta;
        initWebViewListener().Forget();
        #region  MORE EVENT BTN
        // Both more-buttons share one detail scroll. Each click replaces its delegates, so the
        // detail view always uses the category last opened.
        moreEvent.onClick.AddListener(()=>
        {
            detailVimeo.uIScroll.OnCreateOneItem = null;
            detailVimeo.uIScroll.OnClickOneItem = null;
            detailVimeo.uIScroll.OnCreateOneItem = new Action<UIScrollItemBase>(CreateOneVimeoDetailEventVideo);
            detailVimeo.uIScroll.OnClickOneItem = new Action<int>(ClickOneVimeoEventVideo);
            ShowDetail(true, EventVideos, "レース動画", dicEventVideos);
        });
        moreDocument.onClick.AddListener(()=>
        {
            detailVimeo.uIScroll.OnCreateOneItem = null;
            detailVimeo.uIScroll.OnClickOneItem = null;
            detailVimeo.uIScroll.OnCreateOneItem = new Action<UIScrollItemBase>(CreateOneVimeoDetailDocVideo);
            detailVimeo.uIScroll.OnClickOneItem = new Action<int>(ClickOneVimeoDocVideo);
            ShowDetail(true, DocumentaryVideos, "ドキュメンタリー",dicDocVideos);
        });
        #endregion
        // The VR tab button stays visible only for accounts whose isTest is 1.
        if (RuntimeData.user.info.isTest != 1)
        {
            VRButton.gameObject.SetActive(false);
        }
        // ConvertAll builds new lists with the same elements, so later adds or removes on
        // RuntimeData's lists do not change these copies.
        _archiveVideos = RuntimeData.ArchiveVideos.ConvertAll(x => x);
        _archiveThumbnail = RuntimeData.ArchiveThumbnail.ConvertAll(x => x);
        // GetVimeoVideos is called only when TopSceneManager already reports its videos loaded.
        if (SingletonMonoBehaviour<TopSceneManager>.Instance.IsVideoLoaded)
        {
            SingletonMonoBehaviour<TopSceneManager>.Instance.GetVimeoVideos();
        }
        // A null rank icon hides the rank image, and a non-null one shows it.
        userRankLevelResolver.RankReactiveProperty.Subscribe(icon =>
        {
            if (icon != null && rankImage != null)
            {
                rankImage.sprite = icon;
                rankImage.gameObject.SetActive(true);
            }
            else if (icon == null && rankImage != null)
            {
                rankImage.gameObject.SetActive(false);
            }
        }, true);
        userRankLevelResolver.Load().Forget();
    }

    /// <summary>
    /// Any room left open is disconnected and player data is cleared before the game-room handler
    /// is added. OnDisable removes the handler again.
    /// </summary>
    private void OnEnable()
    {
        Disconnect();
        RoomManager.OnGameRoomReady += OnGameRoomReady;
    }

    private void OnDisable()
    {
        RoomManager.OnGameRoomReady -= OnGameRoomReady;
    }

    private void OnGameRoomReady()
    {
        Debug.Log("CONNECT SERVER SUCCESS!");
        StartCoroutine(JoinGame());
    }

    /// <summary>
    /// After a one-second wait, copies the garage choices into PlayerManager and PlayerPrefs, saves
    /// them, tells the game room it is ready, and loads GameScene.
    /// </summary>
    private IEnumerator JoinGame()
    {
        yield return new WaitForSeconds(1f);
        SingletonMonoBehaviour<PlayerManager>.Instance.IndexAvatarLocal = RuntimeData.user.info.garage.useAvatarId;
        SingletonMonoBehaviour<PlayerManager>.Instance.IndexBicycleLocal = RuntimeData.user.info.garage.useBicycleId;
        SingletonMonoBehaviour<PlayerManager>.Instance.IndeHelmetLocal = RuntimeData.user.info.garage.useHelmetId;
        SingletonMonoBehaviour<PlayerManager>.Instance.BicycleColorLocal = RuntimeData.user.info.garage.bicycleFrameColor;
        SingletonMonoBehaviour<PlayerManager>.Instance.BikerGender = RuntimeData.user.info.gender;
        PlayerPrefs.SetInt("SELECTED_AVATAR", RuntimeData.user.info.garage.useAvatarId);
        PlayerPrefs.SetInt("SELECTED_BICYCLE", RuntimeData.user.info.garage.useBicycleId);
        PlayerPrefs.SetString("BICYCLE_COLOR", RuntimeData.user.info.garage.bicycleFrameColor);
        PlayerPrefs.Save();
        RoomManager.Instance.GameRoom.Send(RoomConfig.SyncMessage.READY.ToString(), null);
        SceneManager.LoadScene("GameScene");
    }

    private void Disconnect()
    {
        RoomManager.Disconnect();
        if (SingletonMonoBehaviour<PlayerManager>.Instance)
        {
            SingletonMonoBehaviour<PlayerManager>.Instance.ClearData();
        }
    }

    /// <summary>
    /// The 360 image download is started without being awaited, so it runs alongside the
    /// connection. The course info is written as JSON under persistent data, keyed by its ID. The
    /// room name is the ID with a "VR_" prefix, so ID 42 joins "VR_42". The user connects as a
    /// spectator, and OnGameRoomReady continues once the room is ready.
    /// </summary>
    private void joinRoom()
    {
        Download360Image().Forget();
        FileUtils.WriteFileByPath(string.Format(StringManager.VIDEO_DATA_PATH, Application.persistentDataPath, RuntimeData.courseInfo.ID), JsonUtility.ToJson(RuntimeData.courseInfo));
        string roomName = "VR_" + RuntimeData.courseInfo.ID;
        Debug.Log(RuntimeData.user.info.nickname);
        Debug.Log(RuntimeData.user.info.userId);
        RuntimeData.user.type = 1;
        var roomConfig = new Dictionary<string, object>();
        roomConfig.Add("name", RuntimeData.user.info.nickname);
        roomConfig.Add("userId", RuntimeData.user.info.userId);
        roomConfig.Add("clientType", "SPECTATOR");
        RoomManager.mode = 5;
        RoomManager.QuickConnect(roomName, roomConfig, Room.GAME_ROOM);
        LoadingPanel.SetActive(true);
        SA_Extensions_RectTransform.Reset(LoadingPanel.GetComponent<RectTransform>());
    }

    /// <summary>
    /// Downloads one point image at a time, saving each under the course ID with the URL's file
    /// name minus its extension. The result of each download is only logged, and the loop goes on
    /// either way.
    /// </summary>
    private async UniTask Download360Image()
    {
        foreach (Place place in RuntimeData.courseInfo.PointList)
        {
            string fileName = Path.GetFileNameWithoutExtension(place.ImageUrl);
            string savePath = string.Format(StringManager.IMAGE_360_PATH, Application.persistentDataPath, RuntimeData.courseInfo.ID, fileName);
            Debug.Log("Download360Image: " + savePath);
            bool isDownloaded = await FileUtils.DownloadAndSaveFile(savePath, place.ImageUrl);
            Debug.Log("Download360Image: " + isDownloaded);
        }
    }

    /// <summary>
    /// Reads URL as a local file path. LoadImage resizes the 8x8 placeholder texture to the image's
    /// size, and the sprite covers the whole texture with its pivot at the centre.
    /// </summary>
    private IEnumerator LoadImageURL(string URL)
    {
        byte[] bytes = File.ReadAllBytes(URL);
        Texture2D texture = new Texture2D(8, 8);
        texture.LoadImage(bytes);
        imgIcon.sprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        yield return null;
    }
    #endregion
    
}
