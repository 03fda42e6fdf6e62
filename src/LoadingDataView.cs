using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The progress view of a course video download: a bar, the percentage and a status line. It raises
/// OnSuccessDownloaded once when the download reaches 100%. btnBack cancels the download.
/// </summary>
public class LoadingDataView : MonoBehaviour
{
    public Button btnBack;

    [SerializeField] private Slider progressBar;
    [SerializeField] private Text txtProgress;
    [SerializeField] private Text txtStatus;
    [SerializeField] private Color normalColor = Color.white;
    [SerializeField] private Color errorColor = Color.red;

    public event Action OnSuccessDownloaded;

    private bool isCompleted;

    private void OnEnable()
    {
        isCompleted = false;
        ChangeStatus(StringManager.DOWNLOADING, false);
        ShowProgress(0f);
    }

    /// <summary>
    /// progress runs from 0 to 1.
    /// </summary>
    public void UpdateProcess(float progress)
    {
        ShowProgress(progress);
        if (progress >= 1f && !isCompleted)
        {
            isCompleted = true;
            ChangeStatus(StringManager.DOWNLOAD_SUCCESS, false);
            OnSuccessDownloaded?.Invoke();
        }
    }

    public void ChangeStatus(string status, bool isError)
    {
        txtStatus.text = status;
        txtStatus.color = isError ? errorColor : normalColor;
    }

    private void ShowProgress(float progress)
    {
        progress = Mathf.Clamp01(progress);
        progressBar.value = progress;
        txtProgress.text = $"{Mathf.FloorToInt(progress * 100)}%";
    }
}
