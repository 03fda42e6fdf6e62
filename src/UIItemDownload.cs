/*
 * Shows one downloadable video as a list row: it sets the display name, fills the file size from
 * an HTTP HEAD request and reports clicks through OnDownloaded with the row's index. The
 * isDownloaded flag, set by the three-argument SetText, decides the row's state. A downloaded row
 * keeps its toggle on and its button disabled, and UnSelect and OnDisable clear the toggle only
 * for rows not yet downloaded. The toggle is display-only, since every path that sets its
 * interactable flag sets it to false.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using UniRx.Async;

public class UIItemDownload : UIScrollItemBase
{
    public Action<int> OnDownloaded;

    [SerializeField]
    private Text text;
    [SerializeField]
    private Image icon;
    [SerializeField]
    private Image bg;
    [SerializeField]
    private Sprite imageNormal;
    [SerializeField]
    private Sprite imageHigh;
    [SerializeField]
    private Toggle toggle;
    [SerializeField]
    private Text typeVid;
    [SerializeField]
    private Text sizeVid;
    private bool isDownloaded;

    public event Action<bool> OnToggleValueChanged;

    private string filePath;

    protected void Start()
    {
        toggle.interactable = false;
        // Clicks pass myIndex, the row's position from the base class, so the listener can tell
        // which item was chosen.
        btnClick.onClick.AddListener(() =>
        {
            OnDownloaded?.Invoke(myIndex);
            Debug.LogError("btnClick.onClick.AddListener");
        });
    }

    public void SetText(string videoPath, int VideoRes)
    {
        typeVid.text = videoPath;

        sizeVid.text = VideoRes.ToString();
    }
    public void SetText(string videoPath, string itemName, bool isDownloaded = false)
    {
        // Runs without being awaited: the name and state are set now, while the size text is
        // filled in later, when the HEAD request finishes.
        GetFileSize(videoPath).Forget();
        typeVid.text = itemName;
        this.isDownloaded = isDownloaded;
        SetToggleInteractable(isDownloaded);
    }

    public void SetFilePath(string path) => filePath = path;

    public string GetFilePath() => filePath;

    public void SetTextConfirmPopup(string videoPath, string itemName)
    {
    }

    public void SetIcon(Sprite image)
    {
        if (icon)
        {
            icon.sprite = image;
        }
    }

    public override void UnSelect()
    {
        if (bg)
        {
            bg.sprite = imageNormal;
        }

        if (toggle)
        {
            if (!isDownloaded)
                toggle.isOn = false;
        }

    }

    public override void Select()
    {
        if (bg)
        {
            bg.sprite = imageHigh;
        }
    }

    private void OnToggleValueChangeListener(bool value)
    {
        OnToggleValueChanged?.Invoke(value);

    }

    private void OnDisable()
    {
        if (!isDownloaded)
            toggle.isOn = false;
    }

    /// <summary>
    /// The toggle stays non-interactable in both branches; the argument only decides whether the
    /// row shows as downloaded (toggle on, button off) or pending (toggle off, button on).
    /// </summary>
    public void SetToggleInteractable(bool isOn)
    {
        if (isOn)
        {
            Debug.LogError($"SetToggleInteractable {isOn}");
            toggle.interactable = false;
            toggle.isOn = true;
            btnClick.interactable = false;
        }
        else
        {
            Debug.LogError($"SetToggleInteractable ELSE {isOn}");
            toggle.interactable = false;
            btnClick.interactable = true;
            toggle.isOn = false;
        }
    }

    async UniTask GetFileSize(string URL)
    {
        UnityWebRequest webRequest = UnityWebRequest.Head(URL);
        await webRequest.SendWebRequest();

        // Read before the error check; on a failed request this value is not used.
        string length = webRequest.GetResponseHeader("Content-Length");     //Get Content Length

        string str;
        if (webRequest.result == UnityWebRequest.Result.ConnectionError ||  //Check for Connection Error in the Response
            webRequest.result == UnityWebRequest.Result.ProtocolError)          //Check for Protocol Error in the Response
        {
            Debug.Log("Error While Getting Length: " + webRequest.error);  //Log the Error if any
            str = MyUtils.FormatBytes(0, 2);       //Set Length as 0b
        }
        else
        {
            // Any result other than a connection or protocol error, success included, takes this
            // branch and formats the header value as a byte count.
            str = MyUtils.FormatBytes(Convert.ToDouble(length), 2);    //Convert Length to a readable size and Set it
        }
        sizeVid.text = str;
    }

    public string GetName()
    {
        return typeVid.text;
    }
}
