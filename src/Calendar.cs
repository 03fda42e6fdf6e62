using System;
using System.Collections.Generic;
using System.Linq;
using Networking;
using UniRx.Async;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The event calendar: a month of day buttons, each marked when an event starts that day. Opening it
/// loads the events and the user's reservations; a day shows its events (or none) in the detail panel,
/// from where the check-data screen opens for that day.
/// </summary>
public class Calendar : MonoBehaviour
{
    [SerializeField] private Text txtMonth;
    [SerializeField] private Button btnPrevMonth;
    [SerializeField] private Button btnNextMonth;
    [SerializeField] private Transform dayContainer;
    [SerializeField] private Button dayTemplate;
    [SerializeField] private DetailCalendarController detailCalendar;

    private DateTime month;
    private readonly List<GameObject> days = new List<GameObject>();

    private void Start()
    {
        btnPrevMonth.onClick.AddListener(() => ShowMonth(month.AddMonths(-1)));
        btnNextMonth.onClick.AddListener(() => ShowMonth(month.AddMonths(1)));
    }

    private void OnEnable()
    {
        LoadEvents().Forget();
    }

    private async UniTask LoadEvents()
    {
        RuntimeData.courseCount = await Api.Courses.GetCourseCount();
        RuntimeData.eventInfos = await Api.Event.GetEvents() ?? new Course[0];
        RuntimeData.registeredEvents = await Api.Event.GetRegisteredEvents() ?? new Course[0];
        var panel = GetComponent<CalendarPanel>();
        if (panel != null)
        {
            panel.InitCalendar();
        }
        else
        {
            InitialCalendarUpdate();
        }
    }

    /// <summary>
    /// Shows the current month, with today's events in the detail panel. The events' year, month and
    /// day must be filled (CalendarPanel.InitCalendar does).
    /// </summary>
    public void InitialCalendarUpdate()
    {
        var today = WorldTimeAPI.Instance.GetCurrentDateTime().ToLocalTime().Date;
        ShowMonth(new DateTime(today.Year, today.Month, 1));
        ShowDay(today);
    }

    private void ShowMonth(DateTime first)
    {
        month = new DateTime(first.Year, first.Month, 1);
        txtMonth.text = $"{month.Year}年{month.Month}月";
        foreach (var day in days)
        {
            Destroy(day);
        }
        days.Clear();
        if (dayTemplate == null)
        {
            return;
        }

        for (int d = 1; d <= DateTime.DaysInMonth(month.Year, month.Month); d++)
        {
            var date = new DateTime(month.Year, month.Month, d);
            var button = Instantiate(dayTemplate, dayContainer);
            button.name = "Day" + d;
            button.gameObject.SetActive(true);
            var label = button.GetComponentInChildren<Text>();
            if (label != null)
            {
                label.text = EventsOn(date).Any() ? d + "●" : d.ToString();
            }
            button.onClick.AddListener(() => ShowDay(date));
            days.Add(button.gameObject);
        }
    }

    private void ShowDay(DateTime date)
    {
        detailCalendar.ClearText();
        var events = EventsOn(date).ToList();
        if (events.Count == 0)
        {
            detailCalendar.SetupNoEvent(new Vector3(date.Day, date.Month, date.Year));
        }
        foreach (var info in events)
        {
            detailCalendar.Setup(info);
        }
        detailCalendar.gameObject.SetActive(true);
    }

    private static IEnumerable<Course> EventsOn(DateTime date)
    {
        return (RuntimeData.eventInfos ?? new Course[0])
            .Where(info => info.year == date.Year && info.month == date.Month && info.day == date.Day);
    }
}
