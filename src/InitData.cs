using System.Collections.Generic;
using System.Linq;
using UniRx.Async;
using UnityEngine;

/// <summary>
/// Loads the course data of the home scene: the number of courses (the page size of every course
/// list), the events with the user's registered events and races, then fills the event slides
/// (today's events still to start) and the calendar. It runs when the scene starts and again
/// whenever the world room reports a course created, changed or deleted. The slides are filled when
/// their screen is first shown after a load.
/// </summary>
public class InitData : MonoBehaviour
{
    private EventSlideShow slideShow;
    private bool slidesPending;

    private void Start()
    {
        GetCourseCount().Forget();
    }

    private void Update()
    {
        // The slides run coroutines, so they are filled once their screen is shown.
        if (slidesPending && slideShow != null && slideShow.gameObject.activeInHierarchy)
        {
            slidesPending = false;
            slideShow.Init(TodayEvents().Cast<object>().ToArray());
        }
    }

    public async UniTask GetCourseCount()
    {
        RuntimeData.courseCount = await Networking.Api.Courses.GetCourseCount();
        Debug.Log("Course count: " + RuntimeData.courseCount);

        var events = await Networking.Api.Event.GetEvents();
        RuntimeData.eventInfos = events ?? new Course[0];

        // A failed request keeps the lists loaded before.
        var registeredEvents = await Networking.Api.Event.GetRegisteredEvents();
        if (registeredEvents != null)
        {
            RuntimeData.registeredEvents = registeredEvents;
        }

        var registeredRaces = await Networking.Api.Race.GetRegisteredRaces();
        if (registeredRaces != null)
        {
            RuntimeData.registeredRaces = registeredRaces;
        }

        if (this == null)
        {
            return;
        }

        slideShow = FindObjectOfType<EventSlideShow>(true);
        slidesPending = slideShow != null;

        var calendar = FindObjectOfType<CalendarPanel>(true);
        if (calendar != null)
        {
            calendar.InitCalendar();
        }
    }

    /// <summary>
    /// Events on today's date whose start is still to come, earliest first.
    /// </summary>
    private static List<Course> TodayEvents()
    {
        var now = WorldTimeAPI.Instance.GetCurrentDateTime();
        return RuntimeData.eventInfos
            .Where(info => info.startDate != null)
            .Select(info => (info, start: WorldTimeAPI.Instance.ParseDateTime(info.startDate)))
            .Where(x => x.start.Date == now.Date && x.start > now)
            .OrderBy(x => x.start)
            .Select(x => x.info)
            .ToList();
    }
}
