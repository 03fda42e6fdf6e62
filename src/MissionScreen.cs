/*
 * Shows the player's missions in three scroll lists (limited, daily and general). Each list is
 * split out of the shared RuntimeData.dailyPlayerMissions by scope and sorted before display.
 * OnEnable fills the lists, or fetches missions first when none are loaded and then runs itself
 * again. The toggles choose which list the completed/total counter describes. ClaimAllReward
 * clears every claimable item from the screen and shows its prizes, sends one claim-all request,
 * then reloads the user and missions and rebuilds all lists. All three scrolls share one selected
 * item and one item-setup callback.
 */
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using UniRx.Async;
using RBLib;
using WELVOVEX;

using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using static Networking.Api;

public class MissionScreen : MonoBehaviour
{
    [SerializeField]
    private UIScrollBase scrollDailyMission;
    [SerializeField]
    private UIScrollBase scrollLimitMission;
    [SerializeField]
    private UIScrollBase scrollGeneralMission;
    [SerializeField]
    private GameObject emptyMission;
    [SerializeField]
    private Toggle limitMissionToggle;
    [SerializeField]
    private Toggle dailyMissionToggle;
    [SerializeField]
    private Toggle generalMissionToggle;
    /// <summary>
    /// The one selected item across all three scrolls; SelectItem unselects it before selecting
    /// another.
    /// </summary>
    private UIScrollItemMission selectedMisionDaily;

    [SerializeField]
    private Text txtPoint;

    [SerializeField]
    private Button btnClaimAllReward;
    [SerializeField]
    private Text txtMissionNumber;

    [SerializeField]
    GameObject claimNotify;
    [SerializeField]
    private Text claimPointText;
    [SerializeField]
    private Image claimRewardIcon;
    [SerializeField]
    private GameObject prizePanel;
    [SerializeField]
    private GameObject prizeScroll;
    [SerializeField]
    private UIItemPrize uiItemPrize;
    [SerializeField]
    private int missionRecive;
    [SerializeField]
    private Text limitTime;

    /// <summary>
    /// Filled by scope from RuntimeData.dailyPlayerMissions in OnEnable and in
    /// UpdateMissionNumberText(); they stay null until missions have been loaded.
    /// </summary>
    private List<MissionPlayer> dailyMissionList;
    private List<MissionPlayer> limitMissionList;
    private List<MissionPlayer> generalMissionList;

    [Inject]
    readonly MissionNewStatusRepository m_missionNewStatusRepository;
    [Inject]
    readonly GarageNewStatusRepository m_garageNewStatusRepository;
    [Inject]
    readonly ResourceResolver _resourceResolver;
    [Inject]
    readonly ConfigDataManager configDataManager;
    void Start()
    {
        // Each toggle listener refreshes the counter only when its toggle turns on, so switching
        // tabs shows the counter for the visible list.
        btnClaimAllReward.onClick.AddListener(() =>
        {
            ClaimAllReward().Forget();
        });

        limitMissionToggle.onValueChanged.AddListener((bool isOn) =>
        {
            if (isOn)
            {
                UpdateMissionNumberText(limitMissionList);
            }
        });

        dailyMissionToggle.onValueChanged.AddListener((bool isOn) =>
        {
            if (isOn)
            {
                UpdateMissionNumberText(dailyMissionList);
            }
        });

        generalMissionToggle.onValueChanged.AddListener((bool isOn) =>
        {
            if (isOn)
            {
                UpdateMissionNumberText(generalMissionList);
            }
        });

        // Unity runs OnEnable before Start, so the lists are already filled here if missions were
        // loaded.
        Init();
    }

    private void Init()
    {
        scrollLimitMission.SetActive(true);
        // Calls the limit toggle's listener with its current state, so the counter shows the
        // limited list when that tab starts out on.
        limitMissionToggle.onValueChanged?.Invoke(limitMissionToggle.isOn);
    }

    void OnEnable()
    {
        // With no missions loaded yet, the screen shows an empty state and a zero counter, and
        // LoadMission runs OnEnable again once the data arrives.
        if (RuntimeData.dailyPlayerMissions == null)
        {
            btnClaimAllReward.interactable = false;
            emptyMission.gameObject.SetActive(true);
            limitTime.enabled = false;
            txtMissionNumber.text = "ミッション数 0/0";
            LoadMission().Forget();
            return;
        }

        // Scope strings pick the list: "DAY" goes to daily, "LIMIT" to limited and "TOTAL" to
        // general; missions with any other scope are not shown.
        dailyMissionList = RuntimeData.dailyPlayerMissions?.Where(x => x.scope == "DAY").ToList();
        limitMissionList = RuntimeData.dailyPlayerMissions?.Where(x => x.scope == "LIMIT").ToList();
        generalMissionList = RuntimeData.dailyPlayerMissions?.Where(x => x.scope == "TOTAL").ToList();

        LoadLimitMission(limitMissionList);
        UpdateMissionNumberText(limitMissionList);

        LoadGeneralMission(generalMissionList);

        LoadDailyMission(dailyMissionList);

        UpdatePoint();
        btnClaimAllReward.interactable = RuntimeData.dailyPlayerMissions?.Count(x => x.status == MissionStatus.COMPLETED) > 0;

        // Marks every loaded mission id as no longer new once the screen has shown them.
        m_missionNewStatusRepository.Set(RuntimeData.dailyPlayerMissions?.Select(x => x.missionId).ToArray(), false);
    }

    /// <summary>
    /// Loads the missions the first time the screen opens without them, then shows them.
    /// </summary>
    async UniTask LoadMission()
    {
        await UpdateMission();
        // Runs OnEnable only if the fetch returned data and the screen is still active, so a
        // screen closed during the request is left alone.
        if (RuntimeData.dailyPlayerMissions != null && isActiveAndEnabled) OnEnable();
    }

    /// <summary>
    /// Switching on the matching toggle also runs its listener, which updates the counter; an
    /// unknown id or scope changes nothing.
    /// </summary>
    public void TransitToMission(int missionId)
    {
        var mission = RuntimeData.dailyPlayerMissions.FirstOrDefault(x => x.missionId == missionId);
        if (mission != null)
        {
            switch (mission.scope)
            {
                case "DAY":
                    dailyMissionToggle.isOn =  true;
                    break;
                case "TOTAL":
                    generalMissionToggle.isOn = true;
                    break;
                case "LIMIT":
                    limitMissionToggle.isOn = true;
                    break;
            }
        }
    }

    private void CheckEmptyMission(List<MissionPlayer> missionList)
    {
        emptyMission.gameObject.SetActive(false);

        // The empty placeholder shows for a null or empty list, or when every mission is FINISHED,
        // because those are the cases with nothing left to do.
        if (missionList is null || missionList.Count == 0)
        {
            emptyMission.gameObject.SetActive(true);
            return;
        }

        if (missionList.All(x => x.status == MissionStatus.FINISHED))
        {
            emptyMission.gameObject.SetActive(true);
        }
    }

    private void LoadLimitMission(List<MissionPlayer> missionList)
    {
        if (missionList is null || missionList.Count == 0)
        {
            limitTime.enabled = false;
            return;
        }
        else
        {
            limitTime.enabled = true;
            // The shown period runs from the earliest StartDate to the latest EndDate across all
            // limited missions.
            limitTime.text = $"期間: {missionList.Min(x => x.StartDate).ToString("yyyy年MM月dd日")} ～ {missionList.Max(x => x.EndDate).ToString("yyyy年MM月dd日")}";
        }

        // Sort key: COMPLETED comes first (0), then UNCOMPLETED (1), then any other status (2),
        // with lower priority values first inside each group. For example, FINISHED p1,
        // UNCOMPLETED p2 and COMPLETED p5 are shown as COMPLETED, UNCOMPLETED, FINISHED.
        var sortedList =
            from missionPlayer in missionList
            orderby
            missionPlayer.status == "COMPLETED" ? 0 : missionPlayer.status == "UNCOMPLETED" ? 1 : 2,
            missionPlayer.priority
            select missionPlayer;

        // The callbacks are set before Initialize so that items created during initialization get
        // their data and click handling.
        scrollLimitMission.OnClickOneItem = index => SelectItem(scrollLimitMission, index);
        scrollLimitMission.OnCreateOneItem = CreateOneItemDaily;
        scrollLimitMission.Initialize(sortedList.Cast<ItemDataBase>().ToList());
    }

    private void LoadGeneralMission(List<MissionPlayer> missionList)
    {
        if (missionList is null || missionList.Count == 0)
        {
            return;
        }

        var sortedList =
            from missionPlayer in missionList
            orderby
            missionPlayer.status == "COMPLETED" ? 0 : missionPlayer.status == "UNCOMPLETED" ? 1 : 2,
            missionPlayer.priority
            select missionPlayer;

        scrollGeneralMission.OnClickOneItem = index => SelectItem(scrollGeneralMission, index);
        scrollGeneralMission.OnCreateOneItem = CreateOneItemDaily;
        scrollGeneralMission.Initialize(sortedList.Cast<ItemDataBase>().ToList());
    }

    private void LoadDailyMission(List<MissionPlayer> missionList)
    {
        if (missionList is null || missionList.Count == 0)
        {
            return;
        }

        var sortedList =
            from missionPlayer in missionList
            orderby
            missionPlayer.status == "COMPLETED" ? 0 : missionPlayer.status == "UNCOMPLETED" ? 1 : 2,
            missionPlayer.priority
            select missionPlayer;

        scrollDailyMission.OnClickOneItem = OnClickItemDaily;
        scrollDailyMission.OnCreateOneItem = CreateOneItemDaily;
        scrollDailyMission.Initialize(sortedList.Cast<ItemDataBase>().ToList());
    }

    async UniTask ClaimAllReward()
    {
        // The prize panel fades in now and fades out after 3 seconds. While it is visible,
        // ShowPointNotify shows nothing.
        StartCoroutine(TurnOffCoroutine(prizePanel, 3f));
        List<UIScrollItemMission> missionReciveList = new List<UIScrollItemMission>();
        // Claimable items are collected from the on-screen scroll items rather than from
        // RuntimeData, so a COMPLETED mission that no scroll is showing is left out.
        missionReciveList.AddRange(scrollDailyMission.ListItems.OfType<UIScrollItemMission>()
            .Where(mission => mission._missionInfo.status == MissionStatus.COMPLETED));
        missionReciveList.AddRange(scrollGeneralMission.ListItems.OfType<UIScrollItemMission>()
            .Where(mission => mission._missionInfo.status == MissionStatus.COMPLETED));
        missionReciveList.AddRange(scrollLimitMission.ListItems.OfType<UIScrollItemMission>()
            .Where(mission => mission._missionInfo.status == MissionStatus.COMPLETED));

        // Only rewards of type POINT add to the total. For example, two completed missions with a
        // 100-point reward and one with an item reward give 200.
        var point = missionReciveList.Sum(x => missionPoint(x._missionInfo));
        // The total is passed to TemplateScreen before the server request, so the shown points
        // change without waiting for the request.
        FindObjectOfType<TemplateScreen>().localUpdatePoint(point);

        // Each claimed item is hidden and deleted, and a prize entry with the same point text and
        // reward thumbnail is added to the prize scroll.
        missionReciveList.ForEach((mission) =>
        {
            mission.gameObject.SetActive(false);
            UIItemPrize prizeItem = Instantiate(uiItemPrize, prizeScroll.transform);
            prizeItem.pointText.text = mission.point.text;
            if (prizeItem.rewardIcon != null)
            {
                prizeItem.rewardIcon.sprite = _resourceResolver.GetRewardThumb(mission._missionInfo.RewardId);
            }
            mission.DeleteMission();
        });

        m_missionNewStatusRepository.SetStatus(false);
        btnClaimAllReward.interactable = false;
        var (isSucces, mes) = await Networking.Api.Mission.PostClaimAllMissionReward();
        // User info and missions are fetched at the same time, and both finish before the
        // new-status check and the list rebuild that read them.
        await UniTask.WhenAll(User.GetUserInfo(), UpdateMission());
        m_garageNewStatusRepository.CheckStatus();
        UpdateMissionNumberText();
        FindObjectOfType<TemplateScreen>().updateData();
    }

    void CreateOneItemDaily(UIScrollItemBase item)
    {
        // The casts assume that every item in these scrolls is a UIScrollItemMission holding a
        // MissionPlayer; a different type throws InvalidCastException.
        MissionPlayer mission = (MissionPlayer)item.CurrentData;
        UIScrollItemMission missionItem = (UIScrollItemMission)item;
        if (missionItem)
        {
            missionItem.SetDataMissionDaily(mission, _resourceResolver.GetRewardThumb(mission.RewardId), configDataManager.GetMasterReward(mission.RewardId));
        }
        Debug.Log($"Create One Item {item}");
    }

    void OnClickItemDaily(int index)
    {
        SelectItem(scrollDailyMission, index);
    }

    private void SelectItem(UIScrollBase scroll, int index)
    {
        Debug.Log($"Click Item {index}");
        if (selectedMisionDaily != null) selectedMisionDaily.UnSelect();
        // The index points into the scroll's ListItems, so it must be in range for the scroll that
        // raised the click.
        selectedMisionDaily = (UIScrollItemMission)scroll.ListItems[index];
        selectedMisionDaily.Select();
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }

    public void UpdatePoint()
    {
        // "N0" formats the point value with group separators and no decimals, for example 12345 as
        // 12,345 in an English culture.
        txtPoint.text = "ポイント: " + RuntimeData.user.info.point.ToString("N0");
    }

    public void ShowPointNotify(int point)
    {
        // Skipped while the claim-all prize panel is visible, so the single-claim notice does not
        // appear over it.
        if (!prizePanel.activeInHierarchy)
        {
            claimNotify.SetActive(true);
            claimPointText.text = $"{point} 獲得!";
            StartCoroutine(TurnOffCoroutine(claimNotify, 3f));
        }
    }
    public void ShowPointNotify(string point, Sprite rewardSprite)
    {
        if (!prizePanel.activeInHierarchy)
        {
            claimNotify.SetActive(true);
            claimPointText.text = $"{point} 獲得!";
            if(claimRewardIcon)
            {
                claimRewardIcon.sprite = rewardSprite;
            }
            StartCoroutine(TurnOffCoroutine(claimNotify, 3f));
        }
    }

    public bool CheckMissionComplete(MissionPlayer[] missionPlayerList)
    {
        // True when at least one mission is COMPLETED, which is the state that can still be
        // claimed.
        return missionPlayerList.Any(x => x.status == MissionStatus.COMPLETED);
    }

    public void UpdateNewStatus()
    {
        m_garageNewStatusRepository.CheckStatus();
        // The mission "new" flag is set to whether anything can be claimed.
        m_missionNewStatusRepository.SetStatus(CheckMissionComplete(RuntimeData.dailyPlayerMissions));
    }

    public void UpdateMissionNumberText(IEnumerable<MissionPlayer> missionPlayerList)
    {
        // The total counts COMPLETED and UNCOMPLETED missions and the done count counts COMPLETED
        // ones. For example, 2 COMPLETED, 1 UNCOMPLETED and 3 FINISHED give 2/3.
        var maxMission = 0;
        var completedMisison = 0;
        if (missionPlayerList is not null)
        {
            foreach (var mission in missionPlayerList)
            {
                //max mission is number of mission: missions that player has not completed and completed
                if (string.Compare(mission.status, MissionStatus.COMPLETED) == 0
                    || string.Compare(mission.status, MissionStatus.UNCOMPLETED) == 0)
                {
                    maxMission++;
                }

                //done mission is number of mission completed
                if (string.Compare(mission.status, MissionStatus.COMPLETED) == 0)
                {
                    completedMisison++;
                }
            }
        }

        // The empty placeholder is updated for the list being counted, which is the visible tab's
        // list when this is called from a toggle.
        CheckEmptyMission(missionPlayerList?.ToList());
        txtMissionNumber.text = string.Format($"ミッション数 {completedMisison}/{maxMission}");
    }

    private int missionPoint(MissionPlayer missionPlayer)
    {
        var prized = configDataManager.GetMasterReward(missionPlayer.RewardId);
        if (prized.IsValid && prized.Type == WELVOVEX.MissionRewardType.POINT)
        {
            return missionPlayer.reward;
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// Replaces the shared mission list with the server's result, and every list in this class is
    /// derived from it.
    /// </summary>
    internal static async UniTask UpdateMission()
    {
        RuntimeData.dailyPlayerMissions = await Networking.Api.Mission.GetPlayerMission();
    }

    public void UpdateMissionNumberText()
    {
        // When no data is loaded, the lists from the last load are kept and shown again.
        if (RuntimeData.dailyPlayerMissions != null)
        {
            dailyMissionList = RuntimeData.dailyPlayerMissions?.Where(x => x.scope == "DAY").ToList();
            limitMissionList = RuntimeData.dailyPlayerMissions?.Where(x => x.scope == "LIMIT").ToList();
            generalMissionList = RuntimeData.dailyPlayerMissions?.Where(x => x.scope == "TOTAL").ToList();
        }

        LoadLimitMission(limitMissionList);
        LoadDailyMission(dailyMissionList);
        LoadGeneralMission(generalMissionList);

        // The counter follows the visible tab: daily if its toggle is on, otherwise limited if its
        // toggle is on, otherwise general.
        UpdateMissionNumberText(dailyMissionToggle.isOn
            ? dailyMissionList
            : limitMissionToggle.isOn
                ? limitMissionList
                : generalMissionList);
    }

    /// <summary>
    /// The yields run in order: fade in, wait delay seconds, then fade out, so the object stays
    /// fully shown for the delay.
    /// </summary>
    private IEnumerator TurnOffCoroutine(GameObject gameObject_TurnOff, float delay)
    {
        yield return FadeController.Instance.ScreenFadeIn(gameObject_TurnOff);
        yield return new WaitForSeconds(delay);
        yield return FadeController.Instance.ScreenFadeOut(gameObject_TurnOff);
    }
}

public static class TextEx
{
    public static void SetColor(this Text label, bool active)
    {
        // Active labels are white and inactive ones are black.
        label.color = active ? Color.white : Color.black;
    }
}
