/*
 * Runs a sound-update popup. ShowNeedUpdateSound opens the prompt, the update button swaps it for
 * the download panel, UpdateProcess reports progress and Hide closes everything after a short
 * pause.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UpdateSound : MonoBehaviour
{
    [SerializeField]
    private GameObject container = null;
    [SerializeField]
    private GameObject downloadPanel = null;
    [SerializeField]
    private Slider progressSlider = null;
    [SerializeField]
    private Image imgBackGround = null;
    [SerializeField]
    private Text txtProgress = null;
    [SerializeField]
    public Button btnUpdate = null;

    // Start is called before the first frame update
    void Start()
    {
        btnUpdate.onClick.AddListener(() =>
        {
            container.SetActive(false);
            downloadPanel.SetActive(true);
        });
    }

    public void UpdateProcess(float value)
    {
        progressSlider.value = value;
        // Shows the slider value times 100, floored, so 0.456 displays as 45%.
        txtProgress.text = string.Format("{0}%", Mathf.FloorToInt(progressSlider.value * 100));
    }
    public void ShowNeedUpdateSound() {
        container.SetActive(true);
        imgBackGround.enabled = true;
    }
    public void Hide()
    {
        StartCoroutine(HidePopupDownload());
    }

    /// <summary>
    /// Shows 100% for half a second of scaled time before hiding. As a coroutine, it needs this
    /// GameObject active when Hide is called.
    /// </summary>
    IEnumerator HidePopupDownload()
    {
        txtProgress.text = "100%";
        progressSlider.value = 1;
        yield return new WaitForSeconds(0.5f);
        downloadPanel.SetActive(false);
        imgBackGround.enabled = false;
    }
}
