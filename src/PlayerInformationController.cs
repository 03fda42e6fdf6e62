/*
 * A rider profile panel shows either the local user, read from RuntimeData, or another rider, from
 * the arguments passed to SetupData. It fills in nickname, icon, totals, introduction and a race
 * history list. Three tab buttons switch the four stat texts between distance, time and calories.
 * OnEnable snapshots today's totals and subscribes to the local avatar icon before Start builds
 * the first (distance) tab, and OnDisable releases that subscription. History rows load
 * asynchronously, and a request counter makes only the newest load fill the list.
 */
using System.Collections;
using System;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using UniRx;
using UniRx.Async;
using jp.co.galvivio.Application.RoomManagement;
using Networking;

public class PlayerInformationController : MonoBehaviour
{
    [SerializeField] private Text txtNickname;
    [SerializeField] private Image imgIcon;
    [SerializeField] private Text txtDistanceValue;
    [SerializeField] private Text txtCaloriesValue;
    [SerializeField] private Text txtIntroduction;
    [SerializeField] private Text txtPoint;
    [SerializeField] private Text txtInfor;
    [SerializeField] private Text txtInforHeight;
    [SerializeField] private Text txtInforWeight;

    [SerializeField] private Text txtTotal;
    [SerializeField] private Text txtMonthly;
    [SerializeField] private Text txtWeekly;
    [SerializeField] private GameObject historySlot;
    [SerializeField] private Transform historyContentTransform;
    [SerializeField] private GameObject loadingImage;
    [SerializeField] private Button btnFriend;
    [SerializeField] private Button btnCheckDatadetail;
    [SerializeField] private Button btnSendFriendReq;
    [SerializeField] private Button btnEdit;
    [SerializeField] private Button btnDistance;
    [SerializeField] private Button btnTime;
    [SerializeField] private Button btnKcal;
    [SerializeField] private GameObject Noti;
    [SerializeField] private GameObject pointBox;
    [SerializeField] private GameObject ArchiveInfo;
    [SerializeField] private Text txtLevel;

    [Header("Sprites")]
    [SerializeField] private Image spriteDistance, spriteTime, spriteKcal;

    [SerializeField] private GameObject markDis, markTime, markKcal;
    [SerializeField] private Text txtName;
    [SerializeField] private Image Logo;
    [SerializeField] private Text Total, Monthly, Weekly, Today;
    [SerializeField] private Canvas playerInfo;

    /// <summary>
    /// These caps keep displayed stats bounded: maxTime is compared against seconds (after dividing
    /// milliseconds by 1000), maxCalories clamps kcal, and maxDistance is handed to
    /// MyUtils.GetValidDistance.
    /// </summary>
    private double maxDistance = 9999999;
    long maxTime = 59999999999;
    double maxCalories = 9999999;
    /// <summary>
    /// Today's values are copied once per OnEnable, so switching tabs later shows that snapshot,
    /// not anything RuntimeData gains while the panel stays enabled.
    /// </summary>
    float todayTime;
    float todayKcal;
    float todayDistance;
    private int resultCount;
    /// <summary>
    /// Incremented by every SetupHistory call; a call whose number no longer matches after its
    /// await drops its result.
    /// </summary>
    private int historyRequest;
    private IDisposable iconSubscription;

    // Use this for initialization
    void Start()
    {
        // Start runs after the first OnEnable, so the today snapshot is already filled when the
        // distance tab is drawn here; the listeners are added only once.
        btnDistance.onClick.AddListener(onBtnDistanceClick);
        btnTime.onClick.AddListener(onBtnTimeClick);
        btnKcal.onClick.AddListener(onBtnKcalClick);

        SetInforRaceDistance();
        playerInfo.sortingOrder = 6;
    }

    [Inject]
    private readonly RemoteResourceResolver remoteResourceResolver;

    private void OnEnable()
    {
        // The user's own icon; another rider's, set in SetupData, stays.
        iconSubscription = remoteResourceResolver.AvatarIconProperty.Subscribe(icon =>
        {
            if (icon != null && imgIcon != null && pointBox.activeSelf)
                imgIcon.sprite = icon;
        });
        todayTime = RuntimeData.user.info.total.today.time;
        todayKcal = RuntimeData.user.info.total.today.calories;
        todayDistance = RuntimeData.user.info.total.today.mileages;
    }

    /// <summary>
    /// Each tab handler sets the title, shows only its own sprite and marker, resets the logo tint,
    /// and then rewrites all four stat texts.
    /// </summary>
    private void onBtnDistanceClick()
    {
        txtName.text = "走行距離";
        spriteDistance.gameObject.SetActive(true);
        spriteTime.gameObject.SetActive(false);
        spriteKcal.gameObject.SetActive(false);
        Logo.color = Color.white;
        markDis.SetActive(true);
        markTime.SetActive(false);
        markKcal.SetActive(false);
        SetInforRaceDistance();
    }

    private void onBtnTimeClick()
    {
        txtName.text = "走行時間";
        spriteDistance.gameObject.SetActive(false);
        spriteTime.gameObject.SetActive(true);
        spriteKcal.gameObject.SetActive(false);
        Logo.color = Color.white;
        markDis.SetActive(false);
        markTime.SetActive(true);
        markKcal.SetActive(false);
        SetInforRaceTime();
    }

    private void onBtnKcalClick()
    {
        txtName.text = "消費カロリー";
        spriteDistance.gameObject.SetActive(false);
        spriteTime.gameObject.SetActive(false);
        spriteKcal.gameObject.SetActive(true);
        Logo.color = Color.white;
        markDis.SetActive(false);
        markTime.SetActive(false);
        markKcal.SetActive(true);
        SetInforRaceKcal();
    }

    private void SetInforRaceDistance()
    {
        Total.text = GetValidDistance(RuntimeData.user.info.total.total.mileages, maxDistance);
        Monthly.text = GetValidDistance(RuntimeData.user.info.total.monthly.mileages, maxDistance);
        Weekly.text = GetValidDistance(RuntimeData.user.info.total.weekly.mileages, maxDistance);
        Today.text = GetValidDistance(todayDistance, maxDistance);
    }

    /// <summary>
    /// Values under 100 are shown as they are with an "m" suffix; anything larger goes through
    /// MyUtils.GetValidDistance and gets a "km" suffix. For example, 42 gives "42.0" followed by a
    /// size-40 "m" tag.
    /// </summary>
    public string GetValidDistance(double m, double maxDistance)
    {
        if (m < 100)
        {
            return m.ToString("N1") + "<size=40>m</size>";
        }
        else
        {
            return MyUtils.GetValidDistance(m, maxDistance).ToString("N1") + "<size=40>km</size>";
        }
    }

    private void SetInforRaceTime()
    {
        // Each time is cast to long before the division, so fractions of the stored millisecond
        // value are dropped: 90500.7 becomes 90500, then 90 seconds. The result is capped at
        // maxTime.
        long totalMil = (long)RuntimeData.user.info.total.total.time / 1000 >= maxTime ? maxTime : (long)RuntimeData.user.info.total.total.time / 1000;
        long monthlyMil = (long)RuntimeData.user.info.total.monthly.time / 1000 >= maxTime ? maxTime : (long)RuntimeData.user.info.total.monthly.time / 1000;
        long weeklyMil = (long)RuntimeData.user.info.total.weekly.time / 1000 >= maxTime ? maxTime : (long)RuntimeData.user.info.total.weekly.time / 1000;
        long todayMil = (long)todayTime / 1000 >= maxTime ? maxTime : (long)todayTime / 1000;
        Total.text = LongToStringTime(totalMil);
        Monthly.text = LongToStringTime(monthlyMil);
        Weekly.text = LongToStringTime(weeklyMil);
        Today.text = LongToStringTime(todayMil);
    }

    private void SetInforRaceKcal()
    {
        // Calories are clamped to maxCalories and formatted with one decimal and a size-40 "kcal"
        // tag.
        double totalMil = RuntimeData.user.info.total.total.calories > maxCalories ? maxCalories : RuntimeData.user.info.total.total.calories;
        double monthlyMil = RuntimeData.user.info.total.monthly.calories > maxCalories ? maxCalories : RuntimeData.user.info.total.monthly.calories;
        double weeklyMil = RuntimeData.user.info.total.weekly.calories > maxCalories ? maxCalories : RuntimeData.user.info.total.weekly.calories;
        double todayMil = todayKcal > maxCalories ? maxCalories : todayKcal;

        Total.text = totalMil.ToString("N1") + "<size=40>kcal</size>";
        Monthly.text = monthlyMil.ToString("N1") + "<size=40>kcal</size>";
        Weekly.text = weeklyMil.ToString("N1") + "<size=40>kcal</size>";
        Today.text = todayMil.ToString("N1") + "<size=40>kcal</size>";
    }

    /// <summary>
    /// Turns best fit on, reads the size Total's generator reports, applies it to all three texts,
    /// and then switches best fit off so the sizes stay fixed.
    /// </summary>
    private void FitSize()
    {
        Total.resizeTextForBestFit = true;
        Monthly.resizeTextForBestFit = true;
        Weekly.resizeTextForBestFit = true;

        int min = Mathf.Min(Total.cachedTextGenerator.fontSizeUsedForBestFit, Monthly.cachedTextGenerator.fontSizeUsedForBestFit, Weekly.cachedTextGenerator.fontSizeUsedForBestFit);
        Total.fontSize = Total.cachedTextGenerator.fontSizeUsedForBestFit;
        Monthly.fontSize = Total.cachedTextGenerator.fontSizeUsedForBestFit;
        Weekly.fontSize = Total.cachedTextGenerator.fontSizeUsedForBestFit;
        Total.resizeTextForBestFit = false;
        Monthly.resizeTextForBestFit = false;
        Weekly.resizeTextForBestFit = false;
    }

    /// <summary>
    /// Splits the whole part of the value into a quotient and a remainder by 60, each padded to two
    /// digits: 125 gives "02:05".
    /// </summary>
    public string FloatToStringTime(float min)
    {
        int hours = (int)min / 60;

        int seconds = (int)min - 60 * hours;

        return string.Format("{0:00}:{1:00}", hours, seconds);
    }

    public string LongToStringTime(long second)
    {
        // The seconds are narrowed to int before MyUtils formats them.
        return MyUtils.ConvertSecoundToTime((int)second, true);
    }

    private void UpdateLevel(int rank)
    {
        txtLevel.text = rank.ToString();
    }

    /// <summary>
    /// isLocal selects the source of every field. The point box and edit button appear only for the
    /// local user. Friend-request listeners are cleared on each call, so reopening the panel never
    /// stacks handlers.
    /// </summary>
    public void SetupData(bool isLocal, string otherNickname = null, int otherIconId = 0, float otherTotalCalories = 0, float otherTotalDistance = 0, string otherIntroduction = null, int otherUserId = 0, int otherPoint = 0, int otherPointRank = 0, int otherAvatarId = 0, int otherBicycleId = 0, string otherColor = null, int otherGender = 0)
    {
        pointBox.SetActive(isLocal);
        btnEdit.gameObject.SetActive(isLocal);
        btnSendFriendReq.onClick.RemoveAllListeners();

        if (isLocal)
        {
            btnSendFriendReq.gameObject.SetActive(false);

            txtPoint.text = RuntimeData.user.info.point.ToString("N0");
            txtNickname.text = RuntimeData.user.info.nickname;
            if (remoteResourceResolver.AvatarIconProperty.Value != null)
                imgIcon.sprite = remoteResourceResolver.AvatarIconProperty.Value;
            // Totals are divided by 1000 and formatted to two decimals, with a comma turned into a
            // point: 1500 becomes "1.50" kcal.
            txtCaloriesValue.text = ((float)((RuntimeData.user.info.totalCalories / 1000f))).ToString("N2").Replace(',', '.') + "<size=25> kcal</size>";
            txtDistanceValue.text = ((float)((RuntimeData.user.info.totalDistance / 1000f))).ToString("N2").Replace(',', '.') + "<size=25> km</size>";
            txtIntroduction.text = RuntimeData.user.info.introduction;

            txtInforHeight.text = RuntimeData.user.info.height.ToString("0.##") + "<size=36>cm</size>";
            txtInforWeight.text = RuntimeData.user.info.weight.ToString("0.##") + "<size=36>kg</size>";

            SetupHistory(RuntimeData.user.info.userId).Forget();
        }
        else
        {
            // The friend-request button is offered only when the rider is neither the local user
            // nor already in RuntimeData.friends.
            bool isValid = true;
            // Set button add friend
            if (otherUserId == RuntimeData.user.info.userId)
            {
                isValid = false;
            }

            foreach (friend data in RuntimeData.friends)
            {
                if (otherUserId == data.userId)
                {
                    isValid = false;
                    break;
                }
            }

            if (isValid)
            {
                // The request captures otherUserId from this call. A true result shows the
                // notification through ShowNoti; a false one shows nothing.
                btnSendFriendReq.onClick.AddListener(async () =>
                {
                    var res = await Networking.Api.User.SendFriendReqeust(new SendFriendRequest.PostObject()
                    {
                        ReceivedId = otherUserId,
                        Title = "string",
                        content = "string"
                    });

                    if (res)
                    {
                        await StartCoroutine(ShowNoti());
                    }
                });

                btnSendFriendReq.gameObject.SetActive(true);
            }
            else
            {
                btnSendFriendReq.gameObject.SetActive(false);
            }

            txtPoint.text = otherPoint.ToString("N0");
            txtNickname.text = otherNickname;
            // otherIconId indexes the built-in icon list directly, so it must be a valid index
            // into UserIconList.
            imgIcon.sprite = AssetModels.Instance.UserIconList[otherIconId];
            // Unlike the local branch, this calorie value is printed without dividing by 1000 or
            // applying a number format.
            txtCaloriesValue.text = otherTotalCalories.ToString().Replace(',', '.') + "<size=25> k cal</size>";
            txtDistanceValue.text = ((float)(otherTotalDistance / 1000f)).ToString("N2").Replace(',', '.') + "<size=25> km</size>";
            txtIntroduction.text = otherIntroduction;

            // Only another rider's look is applied here; the local branch leaves the model
            // untouched.
            ChangeModel(false, otherAvatarId, otherBicycleId, otherColor, otherGender);

            SetupHistory(otherUserId).Forget();
        }
    }

    /// <summary>
    /// Avatar, bike, frame color and gender come from the local garage data or from the arguments.
    /// The gender flag is true for any value other than 1.
    /// </summary>
    private void ChangeModel(bool isLocal, int otherAvatarId = 0, int otherBicycleId = 0, string otherColor = null, int otherGender = 0)
    {
        int avatarId, bikeId;
        string color;
        bool gender;
        if (isLocal)
        {
            avatarId = RuntimeData.user.info.garage.useAvatarId;
            bikeId = RuntimeData.user.info.garage.useBicycleId;
            color = RuntimeData.user.info.garage.bicycleFrameColor;
            gender = RuntimeData.user.info.gender != 1 ? true : false;
        }
        else
        {
            avatarId = otherAvatarId;
            bikeId = otherBicycleId;
            color = otherColor;
            gender = otherGender != 1 ? true : false;
        }
        Material bodyMat = AssetModels.Instance.GetCharacterAvatarAsset(avatarId).BodyMaterial;
        // The bike material is looked up through the same avatar-asset accessor, keyed by the bike
        // id.
        Material bikeMat = AssetModels.Instance.GetCharacterAvatarAsset(bikeId).BikeMaterial;

        CustomPlayer customPlayer;
        // Normal mode uses the first CustomPlayer in the scene, inactive ones included; other
        // modes use the showroom model from GameController.
        if (RoomManager.mode == RoomMode.Normal)
        {
            customPlayer = FindObjectOfType<CustomPlayer>(true);
        }
        else
        {
            customPlayer = GameController.Instance.GetShowroomModel();
        }
        customPlayer.SetupPlayer(bodyMat, bikeMat, true, gender, false);

        // The values "string" and "a" leave the bike color unchanged, and so do null and
        // non-numeric text. The number, with a point or a comma, is used as the HSV hue.
        if (string.Compare(color, "string") != 0 && string.Compare(color, "a") != 0
            && float.TryParse(color?.Replace(',', '.'), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var hue))
        {
            // For example, "0,5" becomes 0.5, and HSVToRGB(0.5, 1, 1) gives pure cyan (0, 1, 1).
            Color newColor = Color.HSVToRGB(hue, 1, 1);
            customPlayer.ChangeBikeColor(newColor);
        }
    }

    private IEnumerator ShowNoti()
    {
        Noti.SetActive(true);
        // WaitForSeconds counts scaled time, so a time scale of zero keeps the notification up.
        yield return new WaitForSeconds(2f);
        Noti.SetActive(false);
    }

    protected virtual async UniTask SetupHistory(int userId)
    {
        // Old rows are destroyed before the await, and a list that a later call has replaced is
        // dropped, so rows from a previously shown rider never mix with the new list.
        foreach (Transform child in historyContentTransform)
        {
            Destroy(child.gameObject);
        }

        // If call A takes number 1 and call B takes number 2, then when A's response arrives, 1 ≠
        // 2 and A returns without touching the list.
        var request = ++historyRequest;
        ResultGame[] history = await Api.Courses.GetResultHistory(userId);
        if (request != historyRequest)
        {
            return;
        }
        resultCount = history.Length;
        // RuntimeData.history is replaced by whichever rider's list was fetched last, not only the
        // local user's.
        RuntimeData.history = history;

        // An empty history just hides the loading indicator.
        if (resultCount <= 0)
        {
            loadingImage.SetActive(false);
            return;
        }
        foreach (ResultGame data in history)
        {
            // Only course type 2 results produce rows; others still count toward resultCount and
            // stay in RuntimeData.history.
            if (data.course.type == 2)
            {
                HistorySlot slot = Instantiate(historySlot, historyContentTransform).GetComponent<HistorySlot>();
                DateTime itemTime = WorldTimeAPI.Instance.ParseDateTime(data.createdAt);
                // The date is written as year/month/day without zero padding, so single-digit
                // months and days stay one digit.
                string dateRange = string.Format("{0}/{1}/{2}", itemTime.Year, itemTime.Month, itemTime.Day);
                // The stored time is cast to int and then integer-divided by 1000, so 12999 ms is
                // shown as 12 seconds.
                slot.SetupSlot(data.ranking, data.course.name, dateRange, MyUtils.ConvertSecoundToTime((int)data.time / 1000, true));
            }
        }

        loadingImage.SetActive(false);
    }

    private void OnDisable()
    {
        // Stops the resolver from pushing icons into the panel while it is disabled.
        iconSubscription?.Dispose();
    }
}
