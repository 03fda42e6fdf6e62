/*
 * Home screen that resets the room mode and reloads user info, places and result history each time
 * it is enabled. On Start it builds the user's 3D rider from the garage choices, wires badges for
 * new store and garage items, and fades out the loading overlay. GetTodayRecords turns today's and
 * overall figures from RuntimeData into km, kcal and minutes. It also works out per-result
 * averages and fills charts comparing today with those averages. It reads RuntimeData.history, so
 * GetHistory must have completed first; the injected repositories are disposed in OnDestroy.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using WELVOVEX;
using DG.Tweening;
using static Networking.Api;
using CourseApi = Networking.Api.Courses;
using ImageApi = Networking.Api.ImageH;
using PlaceApi = Networking.Api.Places;
using UserApi = Networking.Api.User;
using UniRx.Async;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Zenject;

public class HomeScreen : MonoBehaviour
{
    [SerializeField] private RuntimeAnimatorController animator;
    [SerializeField] private RuntimeAnimatorController oldAnimator;
    [SerializeField] private Transform parentModel;
    [SerializeField] private Text textNickname;
    [SerializeField] private Button btnFreeRideMode;
    [SerializeField] private Button btnRace;
    [SerializeField] private Button btnEvent;
    [SerializeField] private Button btnTraining;
    private CustomPlayer customPlayer;

    [SerializeField] private Text RaceCount;
    [SerializeField] private Text Kcal;
    [SerializeField] private Text TimeSpent;

    [SerializeField] private Text TotalRaceCount;
    [SerializeField] private Text TotalKcal;
    [SerializeField] private Text TotalTimeSpent;

    [SerializeField] private Text AveRaceCount;
    [SerializeField] private Text AveKcal;
    [SerializeField] private Text AveTimeSpent;

    [SerializeField] private Image ChartRaceCount;
    [SerializeField] private Image ChartKcal;
    [SerializeField] private Image ChartTimeSpent;

    [SerializeField] private GameObject newMissionItemBadge;
    [SerializeField] private GameObject newStoreItemBadge;
    [SerializeField] private GameObject newGarageItemBadge;

    public static CustomPlayer cusPlayer;
    public GameObject loading;

    [Inject]
    private readonly ConfigDataManager m_configDataManager;

    [Inject]
    private readonly StoreNewStatusRepository m_storeNewStatusRepository;

    [Inject]
    private readonly GarageNewStatusRepository m_garageNewStatusRepository;

    /// <summary>
    /// As async void, this returns at the first await, so Start can run before these requests
    /// finish; history is loaded fire-and-forget after user info and places.
    /// </summary>
    async void OnEnable()
    {
        // Mode 0 makes GhostInfoMainScreen hide itself, as it only shows in mode 4.
        jp.co.galvivio.Application.RoomManagement.RoomManager.mode = 0;

        await UserApi.GetUserInfo();
        await PlaceApi.GetPlaces();
        GetHistory(RuntimeData.user.info.userId).Forget();
    }

    async void Start()
    {
        SleepPreventer.AllowSleep();
       // The free ride button is shown only when isTest is 1.
       if (RuntimeData.user.info.isTest == 1)
        {
            btnFreeRideMode.gameObject.SetActive(true);
        }

        ShowPlayer();

        m_storeNewStatusRepository.CheckStatus();
        m_storeNewStatusRepository.NewStoreItemReactiveProperty.Subscribe(UpdateStoreBadge);

        m_garageNewStatusRepository.CheckStatus();
        m_garageNewStatusRepository.NewGarageItemReactiveProperty.Subscribe(UpdatGarageBadge);

        // The overlay is forced fully opaque and active so the fade always starts from full cover.
        loading.GetComponent<CanvasGroup>().alpha = 1;
        loading.SetActive(true);
        await FadeController.Instance.ScreenFadeOut(loading);
    }

    public async UniTask GetImage()
    {
        await ImageApi.GetImageAds();
    }

    public void StatsUpdate(string raceCount, string kcal, string time)
    {
        RaceCount.text = raceCount + " Km";
        Kcal.text = kcal + " Kcal";
        TimeSpent.text = time + " Min";
    }

    public virtual async UniTask GetHistory(int userId)
    {
        RuntimeData.history = await CourseApi.GetResultHistory(userId);
        Debug.Log(RuntimeData.history.Length);
    }

    public void GetTodayRecords()
    {
        // Distance and calories are divided by 1000 and time by 60 then 1000, so 1,800,000 time
        // units show as 30 Min.
        float _timeSpent = RuntimeData.user.info.total.today.time;
        float _kcal = RuntimeData.user.info.total.today.calories;
        float _raceCount = RuntimeData.user.info.total.today.mileages;
        StatsUpdate(InFormat(_raceCount / 1000).ToString(),
            InFormat(_kcal / 1000).ToString(),
            InFormat(_timeSpent / 60 / 1000).ToString());

        float totalRaceCount = RuntimeData.user.info.totalDistance;
        float totalTimeSpent = RuntimeData.user.info.totalTime;
        float totalKcal = RuntimeData.user.info.totalCalories;
        TotalRaceCount.text = $"{InFormat(totalRaceCount / 1000)} Km";
        TotalTimeSpent.text = $"{InFormat(totalTimeSpent / 60 / 1000)} Min";
        // Only the total kcal gets an extra "0.##" format on top of InFormat.
        TotalKcal.text = InFormat(totalKcal / 1000).ToString("0.##") + " Kcal";

        int historyCount = RuntimeData.history.Count();
        var averageRaceCount = 0f;
        var averageTimeSpent = 0f;
        var averageKcal = 0f;
        // With no history entries, the averages stay 0 instead of dividing by zero.
        if (historyCount != 0)
        {
            averageRaceCount = totalRaceCount / historyCount;
            averageTimeSpent = totalTimeSpent / historyCount;
            averageKcal = totalKcal / historyCount;
        }

        AveRaceCount.text = $"{InFormat(averageRaceCount / 1000)} Km";
        AveTimeSpent.text = $"{InFormat(averageTimeSpent / 60 / 1000)} Min";
        AveKcal.text = $"{InFormat(averageKcal / 1000)} Kcal";

        // Each fill is today / (today + average), so today equal to average gives 0.5; when both
        // are 0, the divisor becomes 1 and the fill 0.
        ChartRaceCount.fillAmount = _raceCount / (averageRaceCount + _raceCount == 0 ? 1 : averageRaceCount + _raceCount);
        ChartKcal.fillAmount = _kcal / (averageKcal + _kcal == 0 ? 1 : averageKcal + _kcal);
        ChartTimeSpent.fillAmount = _timeSpent / (_timeSpent + averageTimeSpent == 0 ? 1 : _timeSpent + averageTimeSpent);
    }

    private float InFormat(float value)
    {
        // Rounds to two decimals, e.g. 3.14159 becomes 3.14.
        return Mathf.Round(value * 100) / 100;
    }

    private void OnDestroy()
    {
        m_storeNewStatusRepository.Dispose();
        m_garageNewStatusRepository.Dispose();
    }

    public void UpdateAvatarGender()
    {
        customPlayer.SetupPlayer(null, null, false, false, false);
    }

    public void ShowPlayer()
    {
        textNickname.text = RuntimeData.user.info.nickname;

        var model = Instantiate(AssetModels.Instance.BlankPlayerModel, parentModel);
        MasterStoreShirt storeShirt = m_configDataManager.GetMasterStoreShirt(RuntimeData.user.info.garage.useAvatarId);
        MasterStoreBicycle storeBike = m_configDataManager.GetMasterBicycleStore(RuntimeData.user.info.garage.useBicycleId);
        MasterStoreHelmet storeHelmet = m_configDataManager.GetMasterStoreHelmet(RuntimeData.user.info.garage.useHelmetId);
        // A master entry that is not valid falls back to id 1, as do bike and helmet below.
        int avatarId = storeShirt.IsValid ? storeShirt.Id : 1;
        int bikeId = storeBike.IsValid ? storeBike.Id : 1;
        int helmetID = storeHelmet.IsValid ? storeHelmet.Id : 1;
        customPlayer = model.GetComponent<CustomPlayer>();
        var avatarsController = AssetModels.Instance.GetCharacterAvatarAsset(avatarId).BodyMaterial;

        // The bike and helmet materials come from the avatar asset looked up by the bike id and
        // the helmet id respectively.
        var bikes = AssetModels.Instance.GetCharacterAvatarAsset(bikeId).BikeMaterial;

        var helmets = customPlayer.isModelMale()
            ? AssetModels.Instance.GetCharacterAvatarAsset(helmetID).HelmetMaterial
            : AssetModels.Instance.GetCharacterAvatarAsset(helmetID).HelmetMaterial;


        customPlayer.SetupPlayer(avatarsController, bikes, false, false, true);
        customPlayer.SetupPlayerWithHelmet(helmets);
        customPlayer.SetAlpha(CustomPlayer.RendererMode.Normal, 1);

        string bicycleColorStr = RuntimeData.user.info.garage.bicycleFrameColor;
        // The stored colour is parsed as a hue for HSVToRGB, which expects 0 to 1, with saturation
        // and value fixed at 1. "string" and "a" are skipped; any other non-numeric text is
        // skipped too.
        if (string.Compare(RuntimeData.user.info.garage.bicycleFrameColor, "string") != 0 && string.Compare(RuntimeData.user.info.garage.bicycleFrameColor, "a") != 0
            && float.TryParse(bicycleColorStr?.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out var hue))
        {
            var resultHSV = Color.HSVToRGB(hue, 1, 1);
            customPlayer.ChangeBikeColor(resultHSV);
        }

        // Each ShowPlayer call instantiates a new model, and this static field keeps the latest
        // one.
        cusPlayer = customPlayer;


        // Fixed scale, position and rotation for the home view.
        model.transform.localScale = Vector3.one * .6f;
        model.transform.localPosition = new Vector3(-0.09243247f, 0.575f, -0.02894764f);
        model.transform.eulerAngles = new Vector3(0, -55, 0);
        var animatorCurrent = model.GetComponentInChildren<Animator>();
        animatorCurrent.runtimeAnimatorController = animator;

        // Every transform under the model, nested parts included, is moved to layer 7.
        foreach (var item in model.GetComponentsInChildren<Transform>())
        {
            item.gameObject.layer = 7;
        }
    }


    #region ITEM_BADGE

    private void UpdateMissionBadge(bool isNew)
    {
        newMissionItemBadge.SetActive(isNew);
    }

    private void UpdateStoreBadge(bool isNew)
    {
        newStoreItemBadge.SetActive(isNew);
    }

    private void UpdatGarageBadge(bool isNew)
    {
        newGarageItemBadge.SetActive(isNew);
    }

    #endregion
}
