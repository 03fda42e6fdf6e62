/*
 * Shows an update prompt and, depending on the version info's mode, either sends the player to a
 * platform store or build download page, or downloads asset bundles into persistent storage. Show
 * wires the buttons. In asset mode the update button first opens a confirmation that shows the
 * total size, and a second press runs DownloadAsset, which fetches the category bundle and then
 * each missing bundle in turn while reporting combined progress. The two size fields are shared
 * between the download loop and the progress callback. If the files check out, the completion
 * callback runs; otherwise the confirmation is shown again for whatever is still missing.
 */
using System;
using WELVOVEX;
using System.IO;
using System.Linq;
using System.Threading;
using UniRx.Async;
using UnityEngine;
using UnityEngine.UI;
using Application = UnityEngine.Application;

public class UpdateScreen : MonoBehaviour
{
    [SerializeField] private GameObject container;
    [SerializeField] private GameObject downloadPanel;
    [SerializeField] private Slider progressSlider;
    [SerializeField] private Text txtTitle;
    [SerializeField] private Text txtContent;
    [SerializeField] private Text txtProgress;
    [SerializeField] private Button btnCancel;
    [SerializeField] private Button btnUpdate;

    private Action m_onCompleteUpdate;
    private CancellationTokenSource m_cancellationTokenSource;

    private const string ASSET_URL = "https://203.0.113.10";
    /// <summary>
    /// The asset host: the assetDomain setting of StreamingAssets/ApiConfig.json; a config set by
    /// hand (the tests') has its assets under assets/ of its Domain. ASSET_URL when none is set.
    /// </summary>
    private static string AssetUrl
    {
        get
        {
            var settings = Networking.Api.Config as Networking.ApiStreamingAssetsConfig;
            var domain = Networking.Api.Config.Domain;
            // "assets" is appended to Domain as-is, with no separator added.
            var host = settings != null ? settings.AssetDomain : string.IsNullOrEmpty(domain) ? null : domain + "assets";
            // Trimming the trailing slash keeps exactly one slash where the download code inserts
            // "/AssetBundle/" after this value.
            return string.IsNullOrEmpty(host) ? ASSET_URL : host.TrimEnd('/');
        }
    }
    /// <summary>
    /// The {0} in the desktop build URLs receives applicationVersion; the mobile store URLs take no
    /// argument.
    /// </summary>
    private const string WIN_STORE_URL = "https://builds.example/build/VRoad_{0}_win.zip";
    private const string MAC_STORE_URL = "https://builds.example/build/VRoad_{0}_mac.zip";
    private const string ANDROID_STORE_URL = "https://play.google.com/store/apps/details?id=YOUR_ANDROID_PACKAGE_ID";
    private const string IOS_STORE_URL = "https://itunes.apple.com/app/idYOUR_IOS_APP_ID";
    private const string STG_WIN_STORE_URL = "https://builds-staging.example/build/VRoad_{0}_win.zip";
    private const string STG_MAC_STORE_URL = "https://builds-staging.example/build/VRoad_{0}_mac.zip";
    private const string STG_ANDROID_STORE_URL = "https://play.google.com/store/apps/details?id=YOUR_STAGING_ANDROID_PACKAGE_ID";
    private const string STG_IOS_STORE_URL = "https://itunes.apple.com/app/idYOUR_STAGING_IOS_APP_ID";
    
    /// <summary>
    /// Sum of the sizes of every bundle that IsNeedDownload reports when the confirmation opens; it
    /// is the denominator for the progress bar.
    /// </summary>
    private double m_totalDownloadSize;
    /// <summary>
    /// Sum of the sizes of bundles that have finished successfully; the progress of the file in
    /// flight is added on top of it.
    /// </summary>
    private double m_currentSizeDownloaded;

    private void Start()
    {
        downloadPanel.SetActive(false);
    }

    /// <summary>
    /// Both counters are reset so that an earlier run does not skew the new progress. The cancel
    /// button always quits the application.
    /// </summary>
    public void Show(AppVersionInfo appVersionInfo, Action onCompleteUpdate = null)
    {
        m_totalDownloadSize = 0;
        m_currentSizeDownloaded = 0;
        container.SetActive(true);
        m_onCompleteUpdate = onCompleteUpdate;
        txtTitle.text = appVersionInfo.title;
        btnCancel.gameObject.SetActive(true);

        btnCancel.onClick.AddListener(() =>
        {
            Application.Quit();
        });

        var updateMode = appVersionInfo.mode;

        // Modes other than the two handled here leave the content text and the update button
        // unchanged.
        switch (updateMode)
        {
            case UpdateMode.Store:
                txtContent.text = appVersionInfo.content;
                btnUpdate.onClick.AddListener(() =>
                {
                    switch (RuntimeData.RuntimePlatform)
                    {
                        case Platforms.Win:
                            // A Domain containing "prd" selects the production URLs; any other
                            // Domain selects the staging ones.
                            Application.OpenURL(string.Format(Networking.Api.Config.Domain.Contains("prd") ? WIN_STORE_URL : STG_WIN_STORE_URL, appVersionInfo.applicationVersion));
                            break;
                        case Platforms.Mac:
                            Application.OpenURL(string.Format(Networking.Api.Config.Domain.Contains("prd") ? MAC_STORE_URL : STG_MAC_STORE_URL, appVersionInfo.applicationVersion));
                            break;
                        case Platforms.Android:
                            Application.OpenURL(Networking.Api.Config.Domain.Contains("prd") ? ANDROID_STORE_URL : STG_ANDROID_STORE_URL);
                            break;
                        case Platforms.iOS:
                            Application.OpenURL(Networking.Api.Config.Domain.Contains("prd") ? IOS_STORE_URL : STG_IOS_STORE_URL);
                            break;
                    }
                });
                break;
            case UpdateMode.Assset:
                txtContent.text = appVersionInfo.content;

                btnUpdate.onClick.AddListener(() =>
                {
                    OpenDownloadPopup(appVersionInfo);
                });
                break;
        }
    }

    /// <summary>
    /// The confirmation's size is computed from what still needs downloading, so reopening it after
    /// a partial run shows only the remainder.
    /// </summary>
    private void OpenDownloadPopup(AppVersionInfo appVersionInfo)
    {
        m_totalDownloadSize = RuntimeData.appVersion.AssetBundleInfos.Where(x => IsNeedDownload(x)).Sum(x => x.size);

        txtTitle.text = "アップデート";
        txtContent.text = "更新データ（" + ConvertSizeToString(m_totalDownloadSize) + "）をダウンロードします。よろしいですか？";
        // This replaces the listener that opened the confirmation, so the next press starts the
        // download instead of reopening the prompt.
        btnUpdate.onClick.RemoveAllListeners();
        btnUpdate.onClick.AddListener(() =>
        {
            container.SetActive(false);
            downloadPanel.SetActive(true);
            DownloadAsset().Forget();
        });
    }

    /// <summary>
    /// The category bundle is fetched first, then the bundles one at a time. The Where is lazy, so
    /// each bundle is re-checked just before it is fetched. One token source is created on first
    /// use and reused for every file.
    /// </summary>
    private async UniTask DownloadAsset()
    {
        SetProgress(0);
        await DownloadCategory();
        var listAssetInfos = RuntimeData.appVersion.AssetBundleInfos.Where(x => IsNeedDownload(x));

        foreach (var item in listAssetInfos)
        {
            if (m_cancellationTokenSource == null)
            {
                m_cancellationTokenSource = new CancellationTokenSource();
            }
            await DownloadFileAsync(item, m_cancellationTokenSource.Token);
        }
        // A failed file is deleted and skipped rather than stopping the loop. This check catches
        // it, resets the completed total and returns the user to the confirmation.
        if (!IsValidAsset())
        {
            m_currentSizeDownloaded = 0;
            downloadPanel.SetActive(false);
            container.SetActive(true);
            OpenDownloadPopup(null);
            return;
        }
        SetProgress(1);
        await UniTask.Delay(TimeSpan.FromSeconds(0.5));

        downloadPanel.SetActive(false);
        
        m_onCompleteUpdate?.Invoke();
    }

    /// <summary>
    /// Uses steps of 1000, not 1024. For example, 2,500,000 becomes 2500 KB, which is not below
    /// 1000, so it is divided again and gives "2.5MB". Values of 1000 GB or more stay in GB.
    /// </summary>
    private string ConvertSizeToString(double size)
    {
        size /= 1000f;
        if (size < 1000)
        {
            return size.ToString("0.0") + "KB";
        }

        size /= 1000f;
        if (size < 1000)
        {
            return size.ToString("0.0") + "MB";
        }

        size /= 1000f;
        return size.ToString("0.0") + "GB";
    }

    /// <summary>
    /// True only when the category bundle exists under persistent Assets/hash/version.bundle and no
    /// listed bundle still needs downloading.
    /// </summary>
    public bool IsValidAsset()
    {
        if (!File.Exists(Path.Combine(Application.persistentDataPath, "Assets", RuntimeData.appVersion.assetHash, RuntimeData.appVersion.assetVersion + ".bundle")))
        {
            return false;
        }

        var listAssetInfos = RuntimeData.appVersion.AssetBundleInfos.Where(x => IsNeedDownload(x));

        if (listAssetInfos.Count() > 0)
        {
            return false;
        }
        return true;
    }

    private async UniTask DownloadFileAsync(AssetBundleInfo assetBundleInfo, CancellationToken ct = default)
    {
        var url = $"{AssetUrl}/AssetBundle/{GetTargetPath()}/{assetBundleInfo.path}";
        var path = GetAssetPath(assetBundleInfo.path);
        if (path == null)
        {
            Debug.LogError($"Invalid asset bundle path: {assetBundleInfo.path}");
            return;
        }
        try
        {
            // The progress value is scaled by this bundle's size, so UpdateProcess receives the
            // portion of this file received so far.
            var success = await FileUtils.DownloadAndSaveFile(path, url, null, new Progress<float>(v =>
            {
                UpdateProcess(v * assetBundleInfo.size);
            }), ct);

            if (!success)
            {
                File.Delete(path);
                return;
            }
            // This is added only on success, so a failed file never counts toward the completed
            // total.
            m_currentSizeDownloaded += assetBundleInfo.size;
        }
        catch (Exception e)
        {
            Debug.LogError(e);
            File.Delete(path);
        }
    }

    /// <summary>
    /// Downloads only when the category file is absent. Its progress is ignored, and a failed or
    /// throwing download deletes the partial file.
    /// </summary>
    public async UniTask DownloadCategory(CancellationToken ct = default)
    {
        var url = $"{AssetUrl}/AssetBundle/{GetTargetPath()}/{RuntimeData.appVersion.assetHash}/{RuntimeData.appVersion.assetVersion}.bundle";
        var path = GetAssetPath(RuntimeData.appVersion.assetHash, RuntimeData.appVersion.assetVersion+".bundle");
        if (path == null)
        {
            Debug.LogError($"Invalid asset category path: {RuntimeData.appVersion.assetHash}/{RuntimeData.appVersion.assetVersion}");
            return;
        }
        try
        {
            if (!System.IO.File.Exists(path))
            {
                var success = await FileUtils.DownloadAndSaveFile(path, url, null, new Progress<float>(v => { }), ct);

                if (!success)
                {
                    File.Delete(path);
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogError(e);
            File.Delete(path);
        }
    }

    private void UpdateProcess(float value)
    {
        // Example: with a total of 200, 50 already completed and 50 of the current file received,
        // the slider shows 0.5 and the text reads "50%".
        progressSlider.value = (float)((value + m_currentSizeDownloaded) / m_totalDownloadSize);
        txtProgress.text = string.Format("{0}%", Mathf.FloorToInt(progressSlider.value * 100));
    }

    private void SetProgress(float value)
    {
        progressSlider.value = value;
        txtProgress.text = string.Format("{0}%", Mathf.FloorToInt(value * 100));
    }

    private string GetTargetPath()
    {
        return "MAC";
    } 

    /// <summary>
    /// Resolves the combined path and returns null if it falls outside the persistent Assets
    /// directory; callers log the problem and skip the file. Comparing against the base directory
    /// plus a separator stops a sibling directory such as "AssetsX" from passing.
    /// </summary>
    private static string GetAssetPath(params string[] parts)
    {
        var baseDir = Path.GetFullPath(Path.Combine(Application.persistentDataPath, "Assets"));
        var prefix = baseDir.EndsWith(Path.DirectorySeparatorChar.ToString()) ? baseDir : baseDir + Path.DirectorySeparatorChar;
        var full = Path.GetFullPath(Path.Combine(baseDir, Path.Combine(parts)));
        return full.StartsWith(prefix, StringComparison.Ordinal) ? full : null;
    }

    /// <summary>
    /// Checks only whether the file exists, not its size or content. A bundle shipped in
    /// StreamingAssets, or already present under persistent Assets, is not downloaded.
    /// </summary>
    private bool IsNeedDownload(AssetBundleInfo assetBundleInfo)
    {
        var pathOnStreamingAsset = Path.Combine(Application.streamingAssetsPath, assetBundleInfo.path);
        var pathOnPersistent = Path.Combine(Application.persistentDataPath, "Assets", assetBundleInfo.path);

        if (File.Exists(pathOnStreamingAsset))
        {
            return false;
        }

        if (!File.Exists(pathOnPersistent))
        {
            return true;
        }
        return false;
    }
    
}
