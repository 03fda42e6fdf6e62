/*
 * Runs a horizontal ad carousel that fetches ad entries, sorts them and shows one at a time using
 * two Image slots. One slot is visible and the other is preloaded with a neighbouring ad just
 * off-screen. A slide tweens both slots together and then swaps which reference counts as current.
 * Navigation buttons, clicks on ads and a ten-second auto-advance coroutine all share curIndex and
 * the isLock flag, which blocks new input while a slide animates.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using static Networking.Api;
using RBLib;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class EventPanel : MonoBehaviour {

    Course[] TodayEvents;

    [SerializeField]
    Button btnNext;

    [SerializeField]
    Button btnPrev;

    [SerializeField] private Image imgCurrent;
    [SerializeField] private Image imgHolder;

    [SerializeField] List<LoadOnlineImageToCanvas> imgBoxs;
    [SerializeField] BottomHomeManager bottomHomeManager;
    
    /// <summary>
    /// Slide distance in local units, matching the 295-pixel crop width used when loading ad
    /// images.
    /// </summary>
    private const float ADS_WIDTH = 295;

    [SerializeField] private Image currentAds;
    [SerializeField] private Image bufferAds;

    /// <summary>
    /// True while a later ad exists; with three ads, curIndex 1 gives true and curIndex 2 gives
    /// false.
    /// </summary>
    private bool hasNextAds => adsDataList != null && curIndex < adsDataList.Length - 1;
    private bool hasPreviousAds => curIndex > 0;

    /// <summary>
    /// Set for the length of a slide tween so a second click cannot change curIndex or the slots
    /// mid-animation.
    /// </summary>
    private bool isLock;
    private int curIndex;

    public AdsData[] adsDataList;

    private async void Start()
    {
        // Button listeners are attached only after the ads have loaded, so no click handler reads
        // adsDataList before it is assigned.
        await Load();
        if (bottomHomeManager == null)
        {
            bottomHomeManager = FindObjectOfType<BottomHomeManager>();
        }
        // The next button is shown only when there is at least a second ad to move to.
        if (adsDataList != null && adsDataList.Length > 1)
        {
            btnNext.SetActive(true);
        }

        btnNext.onClick.AddListener(OnNextButtonClick);
        btnPrev.onClick.AddListener(OnPreviousButtonClick);
        currentAds.GetComponent<Button>().onClick.AddListener(OnAdsClick);
        bufferAds.GetComponent<Button>().onClick.AddListener(OnAdsClick);
    }

    private async UniTask Load()
    {
        var data = await ImageH.GetImageAds();
        adsDataList = data;

        if (adsDataList != null && adsDataList.Length > 0)
        {
            // Ads are shown in ascending order of their sort value, so index 0 is the lowest sort.
            Array.Sort(adsDataList, (ads1, ads2) =>
            {
                return ads1.sort.CompareTo(ads2.sort);
            });

            // With ads present, the placeholder image is enabled and the fallback image hidden;
            // with none, the reverse happens.
            imgHolder.enabled = true;
            imgCurrent.gameObject.SetActive(false);

            LoadImage(currentAds, adsDataList[curIndex].url);
            if (hasNextAds)
            {
                // The buffer slot waits one width to the right, ready to slide in as the next ad.
                bufferAds.transform.localPosition = new Vector3(ADS_WIDTH, 0, 0);
                LoadBufferAds(adsDataList[curIndex + 1].url);

                // Stopping by name before starting keeps only one auto-slide timer running.
                StopCoroutine(nameof(AutoSlideAds));
                StartCoroutine(nameof(AutoSlideAds));
            }
        }
        else
        {
            imgHolder.enabled = false;
            imgCurrent.gameObject.SetActive(true);
        }
    }

    private void LoadBufferAds(string url)
    {
        bufferAds.SetActive(true);
        LoadImage(bufferAds, url);
    }

    /// <summary>
    /// After a slide the buffer slot is the one on screen, so swapping the references keeps
    /// currentAds naming the visible slot and bufferAds the free one.
    /// </summary>
    private void SwapAds()
    {
        var temp = currentAds;
        currentAds = bufferAds;
        bufferAds = temp;
    }

    private void OnAdsClick()
    {
        if (isLock) return;

        // Acts on the ad at curIndex; ad types other than LINK and MISSION do nothing.
        var info = adsDataList[curIndex];
        switch (info.type)
        {
            case AdsType.LINK:
                Application.OpenURL(info.link);
                break;
            case AdsType.MISSION:
                bottomHomeManager?.OpenMission(info.MissionIdLinked);
                break;
        }
    }

    private void OnNextButtonClick()
    {
        if (isLock) return;
        isLock = true;

        // The index moves before the buttons and buffer are updated, so both reflect the ad being
        // slid in.
        curIndex += 1;

        btnPrev.SetActive(hasPreviousAds);
        btnNext.SetActive(hasNextAds);

        bufferAds.transform.localPosition = new Vector3(ADS_WIDTH, 0, 0);
        LoadBufferAds(adsDataList[curIndex].url);

        Vector3 from = Vector3.zero;
        // With the buffer at +295, the target is -295: the tween drives from from 0 to -295.
        var to = -bufferAds.transform.localPosition;

        DOTween.To(() => from, x =>
            {
                from = x;
            }, to, 0.5f).SetEase(Ease.InQuad).OnUpdate(() =>
        {
            // The buffer sits at from - to and the current slot at from; halfway (from = -147.5)
            // the buffer is at 147.5 and the old ad at -147.5, so the pair move as one strip until
            // the new ad reaches 0.
            bufferAds.transform.localPosition = from - to;
            currentAds.transform.localPosition = from;
        }).OnComplete(() =>
        {
            // Once the swap is done, the new current ad sits at 0 and the old slot becomes the
            // buffer that is preloaded with the following ad.
            SwapAds();
            if (hasNextAds)
            {
                LoadBufferAds(adsDataList[curIndex + 1].url);
            }

            // Restarting the coroutine resets the ten-second wait after every forward slide.
            StopCoroutine(nameof(AutoSlideAds));
            StartCoroutine(nameof(AutoSlideAds));

            isLock = false;
        });
    }

    private IEnumerator AutoSlideAds()
    {
        yield return new WaitForSeconds(10);
        // At the last ad the index is set to -1 so the increment in OnNextButtonClick lands on 0;
        // with three ads, curIndex 2 becomes -1 and then 0, wrapping the carousel.
        if (!hasNextAds)
        {
            curIndex = -1;
        }
        OnNextButtonClick();
    }

    private void OnPreviousButtonClick()
    {
        if (isLock) return;
        isLock = true;

        curIndex -= 1;

        btnPrev.SetActive(hasPreviousAds);
        btnNext.SetActive(hasNextAds);

        // Mirror of the forward slide: the buffer starts one width to the left, the tween target
        // becomes +295, and a linear ease is used.
        bufferAds.transform.localPosition = new Vector3(-ADS_WIDTH, 0, 0);
        LoadBufferAds(adsDataList[curIndex].url);

        Vector3 from = Vector3.zero;
        var to = -bufferAds.transform.localPosition;

        DOTween.To(() => from, x =>
            {
                from = x;
            }, to, 0.5f).SetEase(Ease.Linear).OnUpdate(() =>
        {
            bufferAds.transform.localPosition = from - to;
            currentAds.transform.localPosition = from;
        }).OnComplete(() =>
        {
            SwapAds();
            if (hasPreviousAds)
            {
                // After moving back, the slot off-screen is preloaded with the ad before the new
                // current one, if there is one.
                LoadBufferAds(adsDataList[curIndex - 1].url);
            }

            isLock = false;
        });
    }

    private void LoadImage(Image image, string url)
    {
        // The image's first child is shown while the download runs and hidden once a sprite is
        // applied; if the sprite comes back null, that child stays visible.
        image.transform.GetChild(0).gameObject.SetActive(true);
        DownloadImageManager.Instance.LoadImage(url, (imageSprite, parrams) =>
        {
            // The image is checked for null because the callback can arrive after the object has
            // been destroyed.
            if (image != null && imageSprite != null)
            {
                image.sprite = imageSprite;
                image.transform.GetChild(0).gameObject.SetActive(false);
            }
        }, ImageAction.CROP, 295, 225, CacheType.Temp);
    }

    public void InitPanel() {
    }

    public void HideNextBtn()
    {
    }

    /// <summary>
    /// Collects entries whose start falls on today's date and strictly later than the current time,
    /// comparing hour, then minute, then second; with the time at 10:30:00, an entry at 10:45 is
    /// kept, while one at exactly 10:30:00 or earlier is not.
    /// </summary>
    private void GetTodayEvents()
    {
        var events = new List<Course>();
        if(RuntimeData.eventInfos != null)
        {
            foreach (var info in RuntimeData.eventInfos)
            {
                var now = WorldTimeAPI.Instance.GetCurrentDateTime();
                var date = WorldTimeAPI.Instance.ParseDateTime(info.startDate);
                if (now.Day == date.Day && now.Month == date.Month && now.Year == date.Year)
                {
                    if (now.Hour < date.Hour)
                    {
                        events.Add(info);
                    }
                    else if (now.Hour == date.Hour)
                    {
                        if (now.Minute < date.Minute)
                        {
                            events.Add(info);
                        }
                        else if (now.Minute == date.Minute)
                        {
                            if (now.Second < date.Second)
                            {
                                events.Add(info);
                            }
                        }
                    }
                }
            }
        }
        TodayEvents = events.ToArray();
    }
}
