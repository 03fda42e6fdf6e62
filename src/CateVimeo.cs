/*
 * Fills one category row of Vimeo videos into a scroll list and handles item creation and clicks.
 * SetData wires the scroll callbacks and the more button, gives the scroll one empty data entry
 * per video, and reorders the child items with a comparer. The creation callbacks fill each item
 * from cateVimeoVideos and listThumbnail by the item's MyIndex. When the last index is built, they
 * start thumbnail loading for every item in that scroll. Clicks check the premium flag and either
 * offer a subscription popup or pass the chosen video id to the LivestreamController.
 */
using System.Collections.Generic;
using Vimeo;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;
using System.Linq;
using UnityEngine.Networking;
using UnityEngine.Events;
using System;
using Cysharp.Threading.Tasks;
using System.Threading;
using System.Threading.Tasks;

public class CateVimeo : MonoBehaviour
{
    public string cate;
    public Button btnMore;
    [SerializeField] Text textTitle;
    [SerializeField] UIScrollBase scrollVimeo;

    public LivestreamController live;

    public Text VideoTitle;
    public Text VideoDes;

    public GameObject noticeNull;

    public List<VimeoVideo> cateVimeoVideos = new List<VimeoVideo>();

    public List<string> listThumbnail = new List<string>();

    public List<KeyValuePair<VimeoVideo, string>> pairCateVimeo = new List<KeyValuePair<VimeoVideo, string>>();
    [SerializeField] List<ItemListVimeo> listObjVimeo = new List<ItemListVimeo>();
    public static SemaphoreSlim semaphore;

    public void SetData(string title)
    {        
        // Both callbacks look up cateVimeoVideos by index: the created item's MyIndex or the
        // clicked index.
        scrollVimeo.OnCreateOneItem += CreateOneVimeoEventVideo;
        scrollVimeo.OnClickOneItem += ClickOneVimeoEventVideo;
        
        {
            // Clearing first leaves only this category's lambda on the shared button.
            btnMore.onClick.RemoveAllListeners();
            btnMore.onClick.AddListener(() =>
            {
                // Nulling before += drops callbacks left by any other category that opened the
                // same detail scroll, so only this row's videos drive it.
                live.detailVimeo.uIScroll.OnCreateOneItem = null;
                live.detailVimeo.uIScroll.OnClickOneItem = null;
                live.detailVimeo.uIScroll.OnCreateOneItem += CreateOneDetailVimeoEventVideo;
                live.detailVimeo.uIScroll.OnClickOneItem += ClickOneVimeoEventVideo;              
                live.ShowDetail(true, cateVimeoVideos, title, pairCateVimeo);                
            });
        }

        textTitle.text = title;

        // With an empty list noticeNull keeps whatever active state it already had.
        if(cateVimeoVideos.Count > 0)
        {
            noticeNull.SetActive(false);
        }
        // The entries carry no content; only their count matters, and each item reads its data by
        // MyIndex. For example, 3 videos give 3 entries and items indexed 0 to 2.
        var list = new List<ItemDataBase>();
        foreach (var video in cateVimeoVideos)
        {
            list.Add(new ItemDataBase());
        }
        scrollVimeo.HideAll();
        scrollVimeo.Initialize(list);

        // Sorting with up set to false and then setting each sibling index makes the hierarchy
        // order match the comparer's order.
        listObjVimeo = GetComponentsInChildren<ItemListVimeo>().ToList();
        var comparer = new SortObjVimeo();
        comparer.up = false;
        listObjVimeo.Sort(comparer);

        for (int i = 0; i < listObjVimeo.Count; i++)
        {
            listObjVimeo[i].transform.SetSiblingIndex(i);
        }

    }

    protected virtual void CreateOneVimeoEventVideo(UIScrollItemBase item)
    {
        var itemVideo = item as ItemListVimeo;
        var id = itemVideo.MyIndex;
        Debug.Log($"STT : {id}");
        // listThumbnail must hold at least as many entries as cateVimeoVideos, aligned by index.
        itemVideo.SetDataVimeo(listThumbnail[id], cateVimeoVideos[id].name);

        // With 5 videos, building the item with MyIndex 4 starts loading for all items at once.
        // The returned task is not awaited.
        if (item.MyIndex == cateVimeoVideos.Count - 1)
        {
            var list = scrollVimeo.ListItems.Select(x => x as ItemListVimeo).ToList();
            DownloadListThumbnail(list);
        }
    }

    protected virtual void CreateOneDetailVimeoEventVideo(UIScrollItemBase item)
    {
        var itemVideo = (ItemListVimeo)item;
        var id = itemVideo.MyIndex;
        // The detail list passes an empty thumbnail string and relies on LoadThumbnail for images.
        itemVideo.SetDataVimeo("", cateVimeoVideos[id].name);

        if (item.MyIndex == cateVimeoVideos.Count - 1)
        {
            var list = live.detailVimeo.uIScroll.ListItems.Select(x => x as ItemListVimeo).ToList();
            DownloadListThumbnail(list);
        }
    }

    protected virtual void ClickOneVimeoEventVideo(int index)
    {
        if (!RuntimeData.isPremium)
        {
            UnlockVideoFeature();
            return;
        }
        live.HideAllMenu();

        // A name that is empty or the literal text "null" leaves the previous title in place; the
        // description is handled the same way.
        if (!string.IsNullOrEmpty(cateVimeoVideos[index].name) && string.Compare(cateVimeoVideos[index].name, "null") != 0)
        {
            VideoTitle.text = cateVimeoVideos[index].name;
        }

        if (!string.IsNullOrEmpty(cateVimeoVideos[index].description) && string.Compare(cateVimeoVideos[index].description, "null") != 0)
        {
            VideoDes.text = cateVimeoVideos[index].description;
        }

        Debug.Log(cateVimeoVideos[index].uri);
        live.OnClickVimeoCate(cateVimeoVideos[index].id);
    }

    private void UnlockVideoFeature()
    {
        void onClickYes()
        {
            IAPManager.Instance.BuySubscription(RuntimeData.subscriptionPlans[0], _ =>
            {
                // After the purchase callback, the more button's handler runs, opening the detail
                // view; the callback's argument is ignored.
                btnMore.onClick?.Invoke();
            });
        }

        var unlockVideoPopup = UIPopupManager.CreatePopupByName<UIPopupYesNo>("PopupYesNo", "サブスクリプション購入により、全てのコースのライドが可能となります。購入しますか？", onClickYes);
        unlockVideoPopup.SetTitle("課金\u3000¥ 1,000円/月（サブスク）");
    }



    public async Task DownloadListThumbnail(List<ItemListVimeo> videoItems)
    {
        // Each call puts a new one-slot SemaphoreSlim in the static field; the wait and release
        // below use that new instance.
        semaphore = new SemaphoreSlim(1, 1);
        List<Task> tasks = new();
        await semaphore.WaitAsync();
        for (int i = 0; i < videoItems.Count; i++)
        {
            // All LoadThumbnail tasks start before any is awaited, so they run concurrently, and
            // WhenAll waits for every one.
            tasks.Add(videoItems[i].LoadThumbnail());
        }
        await Task.WhenAll(tasks);
        semaphore.Release(1);
    }
}
