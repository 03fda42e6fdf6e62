/*
 * Shows today's date and, when one of three buttons is pressed, fills a progress panel for
 * distance, time or calories from the player summary returned by Api.User.PlayerSummary. Each
 * button handler swaps the title sprite, starts setupPanel for its mission type and turns on only
 * its own marker object. setupPanel awaits GetSummaryDatas, which overwrites the shared
 * _missionSummaryData field, and then writes the current value, target, percentage text and fill
 * image for the chosen type. Because setupPanel is async void, the handlers return before the data
 * arrives, and the text is written once the fetch completes.
 */
using System;
using RBLib;
using UnityEngine;
using UnityEngine.UI;
using jp.co.galvivio.Application.RoomManagement;
using Networking;
using Galvivio;
using UniRx.Async;
using UniTask = UniRx.Async.UniTask;
using static Networking.ToriUser;

public class DailyMissionProgressionController : MonoBehaviour
{
    [Header("Sprites")]

    [SerializeField]
    Sprite spriteDistance;

    [SerializeField]
    Sprite spriteTime;

    [SerializeField]
    Sprite spriteKcal;

    [SerializeField]
    Sprite spriteBiker;

    [Header("Redirect Buttons")]
    [SerializeField]
    private Button btnDistance;

    [SerializeField]
    private Button btnTime;

    [SerializeField]
    private Button btnKcal;

    [Header("Date Controller Buttons")]

    [SerializeField]
    private Button btnPrev;

    [SerializeField]
    private Button btnNext;

    [Header("UI Components")]

    [SerializeField]
    GameObject TxtHolder;

    [SerializeField]
    GameObject MissionInfo;

    [SerializeField]
    Image MissionLogo;

    [SerializeField]
    Text MissionContent;

    [SerializeField]
    Text CurrentMission;

    [SerializeField]
    Text NextMission;

    [SerializeField]
    Text MissionDate;

    [SerializeField]
    Image ProgressionFill;

    [SerializeField]
    Image ProgressionSubFill;

    [SerializeField]
    Image TitleLogo;

    [SerializeField]
    private GameObject markDis;
    [SerializeField]
    private GameObject markTime;
    [SerializeField]
    private GameObject markKcal;

    private int currentPanel;

    private float saveMissionMiles = 0;

    private float saveMissionKcal = 0;

    private float saveMissionTime = 0;

    /// <summary>
    /// Shared by every panel: each call of setupPanel for a known type replaces it with a fresh
    /// fetch before reading it, so a panel is formatted from the latest response rather than from
    /// data kept since an earlier click.
    /// </summary>
    MissionSummaryData _missionSummaryData = new MissionSummaryData();

    /// <summary>
    /// Registers the three button handlers and writes the date line; no panel is filled here, so
    /// the progress text stays as laid out in the scene until a button is pressed.
    /// </summary>
    void Start()
    {
        btnDistance.onClick.AddListener(onBtnDistanceClick);
        btnTime.onClick.AddListener(onBtnTimeClick);
        btnKcal.onClick.AddListener(onBtnKcalClick);

        // ToString("ddd") uses the current culture, so ConvertToJapaneseDay only maps English
        // abbreviations such as "Fri"; under another culture the abbreviation is shown as it is.
        var dayName = ConvertToJapaneseDay(DateTime.Today.ToString("ddd"));
        // Year, month and day are joined with dots and are not zero-padded, followed by two spaces
        // and the day character.
        MissionDate.text = $"{DateTime.Now.Year}.{DateTime.Now.Month}.{DateTime.Now.Day}  {dayName}";
        currentPanel = (int)MissionType.DISTANCE;
    }

    void OnEnable()
    {

    }

    /// <summary>
    /// Stores the response without a null check, so a null response reaches the null tests in
    /// setupPanel; RuntimeData.user.info must already be set when this runs.
    /// </summary>
    private async UniTask GetSummaryDatas()
    {
        var result =  await Api.User.PlayerSummary(RuntimeData.user.info.userId);
         _missionSummaryData = result;
       
    }

    #region functions

    /// <summary>
    /// All three handlers follow the same order: title sprite, setupPanel, currentPanel, then
    /// exactly one of the three marker objects switched on. Since setupPanel can return at its
    /// first await, the sprite and marker change at once while the numbers follow when the fetch
    /// finishes.
    /// </summary>
    public void onBtnDistanceClick()
    {

        TitleLogo.sprite = spriteDistance;

        setupPanel((int)MissionType.DISTANCE);
        currentPanel = (int)MissionType.DISTANCE;

        markDis.SetActive(true);
        markTime.SetActive(false);
        markKcal.SetActive(false);
    }

    /// <summary>
    /// Same steps as onBtnDistanceClick with the time sprite and the TIME type; unlike the distance
    /// handler it is private and is reached through the button listener.
    /// </summary>
    void onBtnTimeClick()
    {

        TitleLogo.sprite = spriteTime;

        setupPanel((int)MissionType.TIME);
        currentPanel = (int)MissionType.TIME;

        markDis.SetActive(false);
        markTime.SetActive(true);
        markKcal.SetActive(false);
    }

    /// <summary>
    /// Calories counterpart: CALORIES type, kcal sprite, and only markKcal shown.
    /// </summary>
    void onBtnKcalClick()
    {

        TitleLogo.sprite = spriteKcal;

        setupPanel((int)MissionType.CALORIES);
        currentPanel = (int)MissionType.CALORIES;

        markDis.SetActive(false);
        markTime.SetActive(false);
        markKcal.SetActive(true);
    }

    /// <summary>
    /// The field starts as a new instance. After a fetch has stored null, the next click fetches
    /// again first, and the zero-target branch runs only if that fetch is null too. Otherwise the
    /// summary is fetched again before the chosen panel is formatted.
    /// </summary>
    async private void setupPanel(int missionType)
    {
        if (_missionSummaryData == null) await GetSummaryDatas();
        // Writes only NextMission with a 0 target; CurrentMission, MissionContent and the fill
        // keep whatever an earlier call left there.
        if (_missionSummaryData == null)
        {
            switch (missionType)
            {
                case (int)MissionType.DISTANCE:
                    NextMission.text = $"目標  <size=53>{0} </size> km";
                    break;
                case (int)MissionType.TIME:
                    NextMission.text = $"目標  <size=53>{0}</size> 分";
                    break;
                case (int)MissionType.CALORIES:
                    NextMission.text = $"目標  <size=53>{0} </size> kcal";
                    break;
                // Any other type value writes nothing and returns.
                default:
                   
                    break;
            }
            return;
        }

        switch (missionType)
        {
            case (int)MissionType.DISTANCE:
                // Each case fetches again and re-checks for null, because the fetch can store null
                // even when the field was set on entry.
                await GetSummaryDatas();
                if (_missionSummaryData == null) return;
                // Scores above 1000 are shown in km to two decimals via N2, so 2500 becomes 2.50
                // km; scores below 1000 stay in metres, so 750 shows as 750.00 m.
                if (_missionSummaryData.score.mileages > 1000)
                {
                    CurrentMission.text = $"  距離  <size=53>{(_missionSummaryData.score.mileages / (float)1000):N2} </size> km";
                    NextMission.text = $"  距離  <size=53>{(_missionSummaryData.target.mileages / 1000):N2} </size> km";
                }
                else if (_missionSummaryData.score.mileages < 1000)
                {
                    CurrentMission.text = $"  距離  <size=53>{_missionSummaryData.score.mileages:N2} </size> m";
                }
                // The percentage is score over target times 100, floored and clamped to 0–100: a
                // score of 2500 against a target of 5000 shows 50, and a score of 6000 shows 100.
                NextMission.text = $"  距離  <size=53>{_missionSummaryData.target.mileages / 1000:N2} </size> km";
                MissionContent.text = $"{Math.Clamp(Mathf.Floor(((float)_missionSummaryData.score.mileages / (float)_missionSummaryData.target.mileages) * 100),0,100)}<size=90>%</size>";
                // The bar takes the fetched progress value divided by 100, not the ratio computed
                // for the text, so the bar and the percentage come from different fields.
                ProgressionFill.fillAmount = _missionSummaryData.progress.mileages / 100;
                break;

            case (int)MissionType.TIME:
                await GetSummaryDatas();
                if (_missionSummaryData == null) return;
                // Times are turned into whole minutes by dividing by 1000 and then by 60 and
                // flooring: a target of 1,800,000 shows as 30 minutes.
                NextMission.text = $"目標  <size=53>{Mathf.Floor(_missionSummaryData.target.time / 1000 / 60)}</size> 分";
                if (_missionSummaryData.score.time > 0) 
                {
                    CurrentMission.text = $"  時間  <size=53>{Mathf.Floor(_missionSummaryData.score.time / 1000 / 60)}</size> 分";
                    // With a positive score both sides are in whole minutes: 900,000 against a
                    // target of 1,800,000 gives 15 / 30 * 100 = 50, which is floored, clamped to
                    // 0–100 and printed with N0.
                    MissionContent.text = $"{Math.Clamp( Math.Floor( Math.Floor(_missionSummaryData.score.time / 1000 / 60) / (_missionSummaryData.target.time / 1000 / 60)*100),0,100):N0}<size=90>%</size>";
                }else
                {
                    // A score of zero or less shows 0 minutes; with a positive target the raw
                    // ratio is at most 0, so the clamp prints 0.
                    CurrentMission.text = $"  時間  <size=53>{0}</size> 分";
                    MissionContent.text = $"{Math.Clamp(Mathf.Floor(_missionSummaryData.score.time / _missionSummaryData.target.time * 100), 0, 100):N0}<size=90>%</size>";
                }
               
                // As for distance, the bar follows progress.time divided by 100.
                ProgressionFill.fillAmount = _missionSummaryData.progress.time / 100;
                break;

            case (int)MissionType.CALORIES:
                await GetSummaryDatas();
                if (_missionSummaryData == null) return;
                // Calorie target and score are floored to whole kcal for display, with no unit
                // conversion.
                NextMission.text = $"目標  <size=53>{Mathf.Floor(_missionSummaryData.target.calories)} </size> kcal";
                if (_missionSummaryData.score.calories > 0)
                {
                    CurrentMission.text = $"  カロリー  <size=53>{Mathf.Floor(_missionSummaryData.score.calories)} </size> kcal";
                    // The ratio is clamped and then rounded by N0 rather than floored: a score of
                    // 149.6 against 300 gives 49.87, which shows as 50.
                    MissionContent.text = $"{Math.Clamp(_missionSummaryData.score.calories/ _missionSummaryData.target.calories*100,0,100):N0}<size=90>%</size>";
                }
                else {
                    CurrentMission.text = $"  カロリー  <size=53>{0} </size> kcal";
                    // With no positive score, the text uses the floored and clamped progress value
                    // instead of a ratio.
                    MissionContent.text = $"{Math.Clamp( Mathf.Floor( _missionSummaryData.progress.calories), 0, 100)}<size=90>%</size>";
                }
                ProgressionFill.fillAmount = _missionSummaryData.progress.calories / 100;
                break;

               
        }
    }

    void showMissionInfo(bool isShow, MissionPlayer[] missions = null, string unit = null)
    {
        ProgressionFill.fillAmount = 0;
        ProgressionSubFill.fillAmount = 0;

        if (missions == null)
        {
            ProgressionFill.fillAmount = 1;
            ProgressionSubFill.fillAmount = 1;
            MissionContent.text = $"{100}<size=90>%</size>";

            int length = 0;

            MissionPlayer lastMission = null;

            if (RuntimeData.dailyPlayerMissions != null)
            {
                length = RuntimeData.dailyPlayerMissions.Length;
            }

            for (int i = length - 1; i >= 0; i--)
            {
                lastMission = RuntimeData.dailyPlayerMissions[i];

                if ((lastMission.status == MissionStatus.FINISHED) || (lastMission.status == MissionStatus.COMPLETED))
                {
                    if (string.Compare(unit, "km") == 0 && string.Compare(lastMission.type, "MILEAGES") == 0)
                    {
                        CurrentMission.text = $"  距離  <size=53>{lastMission.completeCondition / 1000f} </size> {unit}";
                        NextMission.text = $"目標  <size=53>{lastMission.completeCondition / 1000f} </size> {unit}";
                        break;
                    }
                    else if (string.Compare(unit, "min") == 0 && string.Compare(lastMission.type, "TIME") == 0)
                    {
                        CurrentMission.text = $"  時間  <size=53>{lastMission.completeCondition / 60f} </size> 分";
                        NextMission.text = $"目標  <size=53>{lastMission.completeCondition / 60f} </size> 分";
                        break;
                    }
                    else if (string.Compare(unit, "kcal") == 0 && string.Compare(lastMission.type, "CALORIES") == 0)
                    {
                        CurrentMission.text = $"  カロリー  <size=53>{lastMission.completeCondition} </size> {unit}";
                        NextMission.text = $"目標  <size=53>{lastMission.completeCondition} </size> {unit}";
                        break;
                    }
                }
                else
                {
                    lastMission = null;
                }
            }

            if (lastMission == null)
            {
                CurrentMission.text = $"  距離  <size=53>{0} </size> {unit}";
                NextMission.text = $"目標  <size=53>{0} </size> {unit}";
            }
        }

        if (!isShow) return;

        //set value for TextPanel
        if (string.Compare(unit, "km") == 0)
        {
            CurrentMission.text = $"  距離  <size=53>{RoundUp(missions[0].progress / 1000f, 1)}</size>  {unit}";
            NextMission.text = $"目標  <size=53>{RoundUp(missions[0].completeCondition / 1000f, 1)}</size>  {unit}";
        }
        else if (string.Compare(unit, "min") == 0)
        {
            CurrentMission.text = $"  時間  <size=53>{RoundUp(missions[0].progress / 60f, 1)}</size> 分";
            NextMission.text = $"目標  <size=53>{RoundUp(missions[0].completeCondition / 60f, 1)}</size> 分";
        }
        else if (string.Compare(unit, "kcal") == 0)
        {
            CurrentMission.text = $"  カロリー  <size=53>{RoundUp(missions[0].progress, 0)}</size> {unit}";
            NextMission.text = $"目標  <size=53>{RoundUp(missions[0].completeCondition, 0)}</size> {unit}";
        }

        //set value for Fill
        float progress = (float)missions[0].progress / (float)missions[0].completeCondition;
        float content = progress * (float)100;

        MissionContent.text = $"{(int)content}<size=90>%</size>";
        ProgressionFill.fillAmount = progress;
        ProgressionSubFill.fillAmount = progress;
    }

    float RoundUp(float f, int digits = 1)
    {
        return (float)Math.Round(f, digits);
    }

    /// <summary>
    /// Maps the English three-letter day abbreviations to one Japanese character each; any other
    /// input, such as a localized abbreviation, is returned unchanged.
    /// </summary>
    string ConvertToJapaneseDay(string dayName)
    {
        switch (dayName)
        {
            case "Mon":
                return "月";
            case "Tue":
                return "火";
            case "Wed":
                return "水";
            case "Thu":
                return "木";
            case "Fri":
                return "金";
            case "Sat":
                return "土";
            case "Sun":
                return "日";
            default:
                return dayName;
        }
    }
}
    #endregion
