using System;
using System.Linq;
using System.Text;
using Networking;
using UniRx.Async;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The check-data screen: the rides of one day from the user's history, with their distance, time and
/// calories. Opened from the player detail it starts on today and steps through the days; opened from a
/// calendar day it shows that day only (SetToButtons(false) hides the day buttons).
/// </summary>
public class DetailDataController : MonoBehaviour
{
    public DateTime calendarDate = DateTime.Today;

    [SerializeField] private Text txtDate;
    [SerializeField] private Text txtContent;
    [SerializeField] private Text txtNoData;
    [SerializeField] private GameObject dayButtons;
    [SerializeField] private Button btnPrevDay;
    [SerializeField] private Button btnNextDay;
    [SerializeField] private Button btnBack;

    private void Start()
    {
        btnPrevDay.onClick.AddListener(() => ShowDay(calendarDate.AddDays(-1)).Forget());
        btnNextDay.onClick.AddListener(() => ShowDay(calendarDate.AddDays(1)).Forget());
        btnBack.onClick.AddListener(() => ScreenManager.Instance.OpenCheckDataScreen(false));
    }

    private void OnEnable()
    {
        ShowDay(calendarDate).Forget();
    }

    /// <summary>
    /// The next opening starts again from today with the day buttons.
    /// </summary>
    private void OnDisable()
    {
        calendarDate = DateTime.Today;
        dayButtons.SetActive(true);
    }

    public void SetToButtons(bool active)
    {
        dayButtons.SetActive(active);
    }

    private async UniTask ShowDay(DateTime date)
    {
        calendarDate = date.Date;
        txtDate.text = $"{calendarDate.Year}年{calendarDate.Month}月{calendarDate.Day}日";
        if (RuntimeData.history == null && RuntimeData.user?.info != null)
        {
            RuntimeData.history = await Api.Courses.GetResultHistory(RuntimeData.user.info.userId);
        }

        var rides = (RuntimeData.history ?? new ResultGame[0])
            .Where(result => result.createdAt != null && WorldTimeAPI.Instance.ParseDateTime(result.createdAt).ToLocalTime().Date == calendarDate)
            .ToList();
        var content = new StringBuilder();
        foreach (var ride in rides)
        {
            content.Append(ride.course != null ? ride.course.name : "-")
                .Append("\n   ○ 走行距離: ").Append((ride.mileages / 1000f).ToString("N2")).Append(" km")
                .Append("\n   ○ 走行時間: ").Append(TimeSpan.FromSeconds((int)ride.time / 1000).ToString(@"hh\:mm\:ss"))
                .Append("\n   ○ 消費カロリー: ").Append((ride.calories / 1000f).ToString("N2")).Append(" kcal\n");
        }
        txtContent.text = content.ToString();
        txtContent.gameObject.SetActive(rides.Count > 0);
        txtNoData.text = "走行データがありません";
        txtNoData.gameObject.SetActive(rides.Count == 0);
    }
}
