using System;
using System.Collections.Generic;
using UnityEngine;
using Vimeo;

/// <summary>
/// The archive tab: one CateVimeo row per category. GenVimeo hands each row the videos of listVimeo
/// that carry the row's cate among their tags, with their thumbnails (listThumbVimeo is
/// index-aligned with listVimeo), and shows the row under its title. A video goes into every row
/// whose category it carries; one that carries none goes into the row whose cate is empty, if the
/// tab has one.
/// </summary>
public class ControllCateVimeo : MonoBehaviour
{
    public List<VimeoVideo> listVimeo = new List<VimeoVideo>();
    public List<string> listThumbVimeo = new List<string>();

    [SerializeField] private List<CateVimeo> listCate = new List<CateVimeo>();
    /// <summary>The rows' titles, index-aligned with listCate; a missing one shows the cate.</summary>
    [SerializeField] private List<string> listTitle = new List<string>();

    public void GenVimeo()
    {
        foreach (var row in listCate)
        {
            row.cateVimeoVideos.Clear();
            row.listThumbnail.Clear();
            row.pairCateVimeo.Clear();
        }

        var other = listCate.Find(row => string.IsNullOrEmpty(row.cate));
        for (int i = 0; i < listVimeo.Count; i++)
        {
            var video = listVimeo[i];
            var thumbnail = listThumbVimeo != null && i < listThumbVimeo.Count ? listThumbVimeo[i] : "";
            var rows = listCate.FindAll(row => !string.IsNullOrEmpty(row.cate) && HasTag(video, row.cate));
            if (rows.Count == 0 && other != null)
            {
                rows.Add(other);
            }
            foreach (var row in rows)
            {
                row.cateVimeoVideos.Add(video);
                row.listThumbnail.Add(thumbnail);
                row.pairCateVimeo.Add(new KeyValuePair<VimeoVideo, string>(video, thumbnail));
            }
        }

        for (int i = 0; i < listCate.Count; i++)
        {
            var title = i < listTitle.Count && !string.IsNullOrEmpty(listTitle[i]) ? listTitle[i] : listCate[i].cate;
            listCate[i].SetData(title);
            Debug.Log($"Archive category {listCate[i].cate}: {listCate[i].cateVimeoVideos.Count} videos");
        }
    }

    private static bool HasTag(VimeoVideo video, string cate)
    {
        return video.tags != null && video.tags.Exists(tag => string.Equals(tag, cate, StringComparison.OrdinalIgnoreCase));
    }
}
