using System;
using System.Collections;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Checks a downloaded course video before it is kept: the file must exist and be an MP4 (its first
/// box is "ftyp"). While it checks, a popup says so; then the success or failure action runs, and a
/// failure is reported to the user.
/// </summary>
public class CheckingVideoUI : MonoBehaviour
{
    [SerializeField] private GameObject popup;
    [SerializeField] private Text txtMessage;

    public void ShowPopup(string path, Action onFail, Action onSuccess)
    {
        StartCoroutine(Check(path, onFail, onSuccess));
    }

    private IEnumerator Check(string path, Action onFail, Action onSuccess)
    {
        popup.SetActive(true);
        txtMessage.text = "動画を確認しています…";
        // The popup is shown for a frame before the file is read.
        yield return null;
        var isValid = IsVideoFile(path);
        popup.SetActive(false);
        if (isValid)
        {
            Debug.Log("CheckingVideoUI: video OK " + path);
            onSuccess?.Invoke();
        }
        else
        {
            Debug.LogError("CheckingVideoUI: not a playable video " + path);
            UIPopupManager.CreatePopup<UIPopupBase>("ダウンロードした動画が再生できません。もう一度ダウンロードしてください。").SetTitle(StringManager.DOWNLOAD_FAIL);
            onFail?.Invoke();
        }
    }

    private static bool IsVideoFile(string path)
    {
        if (string.IsNullOrEmpty(path) || !File.Exists(path))
        {
            return false;
        }

        var header = new byte[8];
        using (var stream = File.OpenRead(path))
        {
            if (stream.Read(header, 0, header.Length) < header.Length)
            {
                return false;
            }
        }

        return Encoding.ASCII.GetString(header, 4, 4) == "ftyp";
    }
}
