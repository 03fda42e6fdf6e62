using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Files on the device: downloads saved to a path with their progress, text files, and the small
/// key/value settings (kept in PlayerPrefs).
/// </summary>
public static class FileUtils
{
    /// <summary>
    /// Downloads url into path and reports the progress from 0 to 1. The file is written under a
    /// temporary name and moved to path only when the download succeeded, so a failed or cancelled
    /// download leaves no partial file. Returns false on a failed download, or when owner is given
    /// and is destroyed meanwhile; a cancellation throws OperationCanceledException.
    /// </summary>
    public static async Task<bool> DownloadAndSaveFile(string path, string url, GameObject owner = null, IProgress<float> progress = null, CancellationToken cancellationToken = default)
    {
        var result = await Download(path, url, owner, progress, cancellationToken);
        cancellationToken.ThrowIfCancellationRequested();
        return result;
    }

    /// <summary>
    /// DownloadAndSaveFile for a download that a view shows (mediator): the download stops when the
    /// view is destroyed, and a cancellation returns false instead of throwing.
    /// </summary>
    public static Task<bool> DownloadAndSaveFileMediator(string path, string url, GameObject mediator, IProgress<float> progress = null, CancellationToken cancellationToken = default)
    {
        return Download(path, url, mediator, progress, cancellationToken);
    }

    private static async Task<bool> Download(string path, string url, GameObject owner, IProgress<float> progress, CancellationToken cancellationToken)
    {
        var hasOwner = !ReferenceEquals(owner, null);
        var temp = path + ".download";
        var directory = Path.GetDirectoryName(path);
        if (!string.IsNullOrEmpty(directory))
        {
            Directory.CreateDirectory(directory);
        }

        using (var request = new UnityWebRequest(url, UnityWebRequest.kHttpVerbGET, new DownloadHandlerFile(temp), null))
        {
            var operation = request.SendWebRequest();
            var lastProgress = -1f;
            var aborted = false;
            while (!operation.isDone)
            {
                if (!aborted && (cancellationToken.IsCancellationRequested || (hasOwner && owner == null)))
                {
                    // The request ends soon after; its file is removed below.
                    request.Abort();
                    aborted = true;
                }
                if (request.downloadProgress != lastProgress)
                {
                    lastProgress = request.downloadProgress;
                    progress?.Report(lastProgress);
                }
                await Task.Delay(16);
            }

            var success = !aborted && request.result == UnityWebRequest.Result.Success
                && !cancellationToken.IsCancellationRequested && !(hasOwner && owner == null);
            if (!success)
            {
                if (!aborted && request.error != null)
                {
                    Debug.LogWarning($"Download failed: {url}: {request.error}");
                }
                File.Delete(temp);
                return false;
            }

            if (File.Exists(path))
            {
                File.Delete(path);
            }
            File.Move(temp, path);
            progress?.Report(1f);
            return true;
        }
    }

    /// <summary>Writes the text to path, making its folder when needed.</summary>
    public static void WriteFileByPath(string path, string content)
    {
        var directory = Path.GetDirectoryName(path);
        if (!string.IsNullOrEmpty(directory))
        {
            Directory.CreateDirectory(directory);
        }
        File.WriteAllText(path, content);
    }

    public static bool HasKey(string key) => PlayerPrefs.HasKey(key);

    public static string GetString(string key, string defaultValue) => PlayerPrefs.GetString(key, defaultValue);

    public static void SetString(string key, string value) => PlayerPrefs.SetString(key, value);

    public static int GetInt(string key, int defaultValue) => PlayerPrefs.GetInt(key, defaultValue);

    public static void SetInt(string key, int value) => PlayerPrefs.SetInt(key, value);

    public static bool GetBool(string key, bool defaultValue) => PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) != 0;

    public static void SetBool(string key, bool value) => PlayerPrefs.SetInt(key, value ? 1 : 0);

    public static void Save() => PlayerPrefs.Save();
}
