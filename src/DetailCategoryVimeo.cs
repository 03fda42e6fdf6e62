using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Vimeo;

/// <summary>
/// The whole list of one archive category, opened by the row's "more" button (LivestreamController.ShowDetail).
/// The opener sets uIScroll's row handlers before InitVimeo builds one row per video; the back button returns to
/// the archive tab.
/// </summary>
public class DetailCategoryVimeo : MonoBehaviour
{
    public UIScrollBase uIScroll;
    public LivestreamController live;
    public Text VideoTitle;
    public Text VideoDes;

    /// <summary>The videos shown, as the opener gave them.</summary>
    public List<VimeoVideo> EventVideos = new List<VimeoVideo>();
    /// <summary>The videos shown with their thumbnails.</summary>
    public List<KeyValuePair<VimeoVideo, string>> VideoLink = new List<KeyValuePair<VimeoVideo, string>>();

    [SerializeField] private Text textTitle;
    [SerializeField] private GameObject noticeNull;
    [SerializeField] private Button btnBack;

    private void Start()
    {
        btnBack.onClick.AddListener(() => live.InitMainData(1));
    }

    /// <summary>Shows the title and one row per video; with no videos, the empty notice.</summary>
    public void InitVimeo(List<VimeoVideo> videos, string title)
    {
        textTitle.text = title;
        noticeNull.SetActive(videos.Count == 0);
        var list = new List<ItemDataBase>();
        foreach (var video in videos)
        {
            list.Add(new ItemDataBase());
        }
        uIScroll.HideAll();
        uIScroll.Initialize(list);
    }
}
