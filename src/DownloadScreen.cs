/*
 * Lists the downloadable video versions of a course, downloads the chosen one into a single
 * temporary file and, after a playback check, moves it to its final name. SetupScreen builds
 * subListResolution and one scroll item per entry; CreateOneItem labels each item and marks
 * whether a matching file already exists. An item's download callback selects it and shows the
 * confirm popup, DownloadFile starts DownloadFileAsync under a fresh cancellation token, and
 * ShowDownloadResult hands the file to checkVideoObjectUI. CancelDownloadFile, reached from the
 * back button or after a successful move, stops any pending download, hides the progress view and
 * refreshes which item toggles are enabled.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using jp.co.galvivio.Application.RoomManagement;
using Networking;
using UniRx.Async;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class DownloadScreen : MonoBehaviour
{
    [SerializeField]
    Text textName;

    [SerializeField] Text textContent;

    [SerializeField] UnityEngine.UI.Button btnDownload;

    [SerializeField] UnityEngine.UI.Button btnClose;

    [SerializeField] UIScrollBase scroll;

    [SerializeField] LoadingDataView view;

    [SerializeField] CheckingVideoUI checkVideoObjectUI;

    private CourseInfo courseInfo;
    private UIScrollItemBase selectedLogo;
    /// <summary>
    /// Index into subListResolution and scroll.ListItems; it starts at 0 and becomes -1 after
    /// UnSelectClick, which makes DownloadFile return without doing anything.
    /// </summary>
    private int selectedIndex;
    private Sprite spriteMap;
    private string savePath;
    /// <summary>
    /// Relative path handed to the download mediator on Android and iOS.
    /// </summary>
    private const string MOBILE_DOWNLOAD_FILE_PATH = "Courses/Videos/downloading.mp4";
    CancellationTokenSource cancellationTokenSource;

    private List<VideoInfo> listVideo = new List<VideoInfo>();
    private List<Resolution> listResolution = new List<Resolution>();
    private List<Resolution> subListResolution = new List<Resolution>();

    //popup
    [SerializeField] private GameObject PopupConfirmDownload;
    [SerializeField] private Text TextTitleConfirmDownload;

    [SerializeField] private GameObject PopupDownloading;

    public bool isDownloading;

    /// <summary>
    /// Every download shares this one temporary file, formatted from StringManager.VIDEO_PATH with
    /// the name downloading; it is deleted on failure or moved to savePath after the check.
    /// </summary>
    string dowloadfilePath =>
        string.Format(StringManager.VIDEO_PATH, Application.persistentDataPath, "downloading");

    void Awake()
    {
    }

    private void Start()
    {
        view.btnBack.onClick.AddListener(()=>
        {
            CancelDownloadFile();
        });
        btnClose.onClick.AddListener(() =>
        {
            StartCoroutine(FadeController.Instance.ScreenFadeOut(gameObject, true, 0f));
        });
    }

    private void OnEnable()
    {
        #region BUG 25118

        ((RectTransform)transform).SetRight(-800);
        ((RectTransform)transform).SetLeft(-800);
        ((RectTransform)transform).SetTop(0);
        ((RectTransform)transform).SetBottom(0);

        #endregion

        // Callbacks are set before SetupScreen calls scroll.Initialize, so new items get
        // configured; the OnSuccessDownloaded handler is added here and removed in OnDisable, so
        // repeated enables don't stack it.
        scroll.OnCreateOneItem = CreateOneItem;
        scroll.OnClickOneItem = OnClickItem;
        scroll.OnUnSelectItem = UnSelectClick;
        DisableDownloadButton();
        view.OnSuccessDownloaded += DisableDownloadButton;
    }

    private void OnDisable()
    {
        view.OnSuccessDownloaded -= DisableDownloadButton;
    }

    public void SetupScreen(CourseInfo course)
    {
        if (course == null) return;
        courseInfo = course;

        subListResolution.Clear();

        listVideo = course.VideoList;

        List<ItemDataBase> items = new List<ItemDataBase>();


        // The list is rebuilt on each call: entries from listResolution are kept only if their url
        // is non-empty; otherwise every VideoList entry is converted, with the size truncated to
        // int and the quality turned into its string.
        if (course.listResolution != null)
        {
            listResolution = course.listResolution;

            foreach (Resolution item in listResolution)
            {
                if (item.url != null && item.url != "")
                {
                    subListResolution.Add(item);
                }
            }
        }
        else
        {
            foreach (VideoInfo item in listVideo)
            {
                Resolution r = new Resolution();
                r.url = item.URL;
                r.size = (int)item.Size;
                r.quality = item.Quality.ToString();

                subListResolution.Add(r);
            }
        }

        // Scroll items carry no data themselves; CreateOneItem indexes subListResolution with each
        // item's MyIndex.
        foreach (var item in subListResolution)
        {
            items.Add(new ItemDataBase());
        }

        scroll.Initialize(items);
        LoadCourseOverview(course);
    }

    private void CreateOneItem(UIScrollItemBase item)
    {
        var downloadItem = (UIItemDownload)item;
        downloadItem.OnDownloaded = OnDownloaded;
        int i = downloadItem.MyIndex;

        var listinfo = subListResolution[i];

        string videopath = Application.persistentDataPath + "/Courses/Videos/";
        // Creating the folder first keeps Directory.GetFiles from throwing on a first run.
        if (!Directory.Exists(videopath))
        {
            Directory.CreateDirectory(videopath);
        }


        List<string> videoFiles = Directory.GetFiles(videopath).ToList();
        var list = new List<string>();
        videoFiles.ForEach(file => { list.Add(Path.GetFileNameWithoutExtension(file)); });

        // Names follow courseID_360_quality or courseID_通常_quality, taken from
        // RuntimeData.courseInfo.ID; an item counts as downloaded when any file name without its
        // extension starts with that prefix, so with ID 12 and quality 720 a file 12_360_720.mp4
        // matches.
        var fileName = listinfo.is360Video
            ? $"{RuntimeData.courseInfo.ID}_360_{listinfo.quality}"
            : $"{RuntimeData.courseInfo.ID}_通常_{listinfo.quality}";


        var exists = listinfo.is360Video
            ? list.Any(x => x.StartsWith(fileName))
            : list.Any(x => x.StartsWith(fileName));

        var str = listinfo.is360Video ? $"360度動画 {listinfo.quality}" : $"通常動画 {listinfo.quality}";
        downloadItem.SetText(listinfo.url, str, exists);
        downloadItem.SetIcon(spriteMap);

        // The download button's interactable state follows the toggle of whichever item last
        // changed.
        downloadItem.OnToggleValueChanged += value => { btnDownload.interactable = value; };

        // The same name is stored on the item so that CheckFileExists can later look for that name
        // plus .mp4.
        downloadItem.SetFilePath(fileName);
    }

    private void UnSelectClick(int i)
    {
        if (selectedLogo != null)
        {
            selectedLogo.UnSelect();
        }

        selectedLogo = null;
        selectedIndex = -1;
    }

    private void LoadCourseOverview(CourseInfo courseInfo)
    {
        // Mode 2 takes the name from RuntimeData.curentFocusCourse; mode 3 and every other mode
        // use the course passed in. The parent's TextScrollerController, if there is one, is told
        // to refresh.
        if (RoomManager.mode == 2)
        {
            textName.text = RuntimeData.curentFocusCourse.name;
        }
        else if (RoomManager.mode == 3)
        {
            textName.text = courseInfo.Name;
        }
        else
        {
            textName.text = courseInfo.Name;
        }

        textName.transform.parent.GetComponent<TextScrollerController>()?.UpdateText();

        textContent.text = courseInfo.Overview;
    }

    private void OnClickItem(int index)
    {
        if (selectedLogo != null)
        {
            selectedLogo.UnSelect();
        }

        selectedLogo = scroll.ListItems[index];
        selectedLogo.Select();
        selectedIndex = index;
    }

    /// <summary>
    /// The item is selected before ConfirmDownloadFile because DownloadFile reads selectedIndex to
    /// pick the url and quality.
    /// </summary>
    private void OnDownloaded(int index)
    {
        if (selectedLogo != null)
        {
            selectedLogo.UnSelect();
        }

        selectedLogo = scroll.ListItems[index];
        selectedLogo.Select();
        selectedIndex = index;

        ConfirmDownloadFile();
    }

    /// <summary>
    /// Repeats the name choice of LoadCourseOverview, writing the label as a side effect, and
    /// returns the label's text for the confirm popup.
    /// </summary>
    string GetCourseName()
    {
        if (RoomManager.mode == 2)
        {
            textName.text = RuntimeData.curentFocusCourse.name;
        }
        else if (RoomManager.mode == 3)
        {
            textName.text = courseInfo.Name;
        }
        else
        {
            textName.text = courseInfo.Name;
        }

        textName.transform.parent.GetComponent<TextScrollerController>()?.UpdateText();
        return textName.text;
    }

    public void ConfirmDownloadFile()
    {
        view.gameObject.SetActive(true);
        PopupConfirmDownload.SetActive(true);
        PopupDownloading.SetActive(false);

        TextTitleConfirmDownload.text = $"{GetCourseName()}のコース動画をダウンロードしますか？";
    }

    public void DownloadFile()
    {
        // A token left from an earlier run is cancelled before a new one is made, so the older
        // DownloadFileAsync sees the cancellation; the new task runs fire-and-forget via Forget.
        if (selectedIndex < 0) return;
        isDownloading = true;
        btnDownload.interactable = false;
        if (cancellationTokenSource != null && !cancellationTokenSource.IsCancellationRequested)
        {
            cancellationTokenSource.Cancel();
            cancellationTokenSource.Dispose();
        }

        cancellationTokenSource = new CancellationTokenSource();
        DownloadFileAsync(cancellationTokenSource.Token).Forget();

        PopupConfirmDownload.SetActive(false);
        PopupDownloading.SetActive(true);
    }

    public async UniTask DownloadFileAsync(CancellationToken token = default)
    {
        // savePath is computed before the try so that ShowDownloadResult can move the checked file
        // there; with ID 12, a normal video and quality 720, the name formatted into VIDEO_PATH is
        // 12_通常_720.
        string typeCourseName = subListResolution[selectedIndex].is360Video ? "360" : "通常";
        savePath = string.Format(StringManager.VIDEO_PATH, Application.persistentDataPath,
            $"{courseInfo.ID}_{typeCourseName}_{subListResolution[selectedIndex].quality}");
        string url = subListResolution[selectedIndex].url;
        
        try
        {
            string videopath = Application.persistentDataPath + "/Courses/Videos/";
            
            List<string> videoFiles = Directory.GetFiles(videopath).ToList();
            // Before downloading, every stored file of the same kind for this course is deleted
            // whatever its quality, so a new download replaces the other qualities of that kind.
            videoFiles.ForEach(file =>
            {
                string os = Path.GetFileNameWithoutExtension(file);
                if (subListResolution[selectedIndex].is360Video)
                {
                    if (os.StartsWith($"{RuntimeData.courseInfo.ID}_360_"))
                    {
                        File.Delete(file);
                    }
                }
                else
                {
                    if (os.StartsWith($"{RuntimeData.courseInfo.ID}_通常_"))
                    {
                        File.Delete(file);
                    }
                }
            });
            
            string pathFile = string.Empty;
            if (RuntimeData.RuntimePlatform == Platforms.Android || RuntimeData.RuntimePlatform == Platforms.iOS)
            {
                pathFile = MOBILE_DOWNLOAD_FILE_PATH;
            }
            else
            {
                pathFile = dowloadfilePath;
            }

            // Progress values go straight to the view's bar; the result and the token's cancel
            // flag decide which outcome ShowDownloadResult shows.
            var isSuccess = await FileUtils.DownloadAndSaveFileMediator(pathFile, url, view.gameObject,
                new Progress<float>(v => { view.UpdateProcess(v); }), token);
            ShowDownloadResult(isSuccess, token.IsCancellationRequested);
        }
        catch (OperationCanceledException)
        {
            // Both failure paths delete the temporary file; only a general exception also shows a
            // popup with its message.
            Debug.LogError("Cancel request");
            File.Delete(dowloadfilePath);
        }
        catch (Exception e)
        {
            Debug.LogError(e);
            UIPopupManager.CreatePopup<UIPopupBase>(e.Message, () => { }).SetTitle(StringManager.DOWNLOAD_FAIL);
            File.Delete(dowloadfilePath);
        }

        // Runs after success, failure or cancellation alike, so the button is re-enabled in each
        // case.
        btnDownload.interactable = true;
    }

    private void ShowDownloadResult(bool success, bool isCancel = false)
    {
        if (success)
        {
            Debug.Log("path is " + savePath);
            PopupConfirmDownload.SetActive(false);
            PopupDownloading.SetActive(false);

            // The first callback runs when the check fails and deletes the temporary file; the
            // second moves it to savePath and then calls ClearDownload, which refreshes the item
            // states.
            checkVideoObjectUI.ShowPopup(dowloadfilePath, () =>
            {
                Debug.LogError("!!--- Check VIDEO FAIL delete video file has been downloaded: " + dowloadfilePath);
                view.gameObject.SetActive(false);
                File.Delete(dowloadfilePath);
            }, () =>
            {
                Debug.Log("!!--- Check VIDEO DONE - WORK --");
                view.gameObject.SetActive(false);
                var fileInfo = new FileInfo(dowloadfilePath);
                fileInfo.MoveTo(savePath);
                ClearDownload();
            });
        }
        else
        {
            // A cancelled download returns false without a failure popup.
            if (!isCancel)
            {
                view.ChangeStatus(StringManager.DOWNLOAD_FAIL, true);
                UIPopupManager.CreatePopup<UIPopupBase>(StringManager.DOWNLOAD_FAIL, () => { })
                    .SetTitle(StringManager.DOWNLOAD_FAIL);
            }
        }

        isDownloading = false;
    }

    private void ClearDownload()
    {
        CancelDownloadFile();
    }

    public void CancelDownloadFile()
    {
        Debug.Log("CancelDownloadFile");
        isDownloading = false;
        // The source is disposed even when it is already cancelled; the view is then hidden and
        // CheckFileExists enables toggles only for items whose file is present.
        if (cancellationTokenSource != null && !cancellationTokenSource.IsCancellationRequested)
        {
            cancellationTokenSource.Cancel(); 
        }

        cancellationTokenSource?.Dispose();
        view.gameObject.SetActive(false);

        CheckFileExists();
    }

    private void OnDestroy()
    {
        // Stops a running download when the screen object is destroyed.
        if (cancellationTokenSource != null && !cancellationTokenSource.IsCancellationRequested)
        {
            cancellationTokenSource.Cancel();
        }

        cancellationTokenSource?.Dispose();
    }

    void DisableDownloadButton()
    {
        btnDownload.interactable = false;
    }

    void CheckFileExists()
    {
        string videoDir = Application.persistentDataPath + "/Courses/Videos/";
        if (!Directory.Exists(videoDir))
            Directory.CreateDirectory(videoDir);

        scroll.ListItems.ForEach(item =>
        {
            var downloadItem = item as UIItemDownload;
            // Uses the name stored by CreateOneItem plus .mp4; an item whose file is missing gets
            // a non-interactable toggle.
            string filePath = Path.Combine(videoDir, downloadItem.GetFilePath() + ".mp4");
            downloadItem.SetToggleInteractable(File.Exists(filePath));
        });
    }
}
