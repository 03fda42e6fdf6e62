/*
 * Turns the shared event list's start-date strings into numeric year, month and day on each entry,
 * then asks a sibling Calendar component to draw its first view from that data.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using RBLib;
using UnityEngine.Networking;
using Cysharp.Threading.Tasks;

public class CalendarPanel : MonoBehaviour
{
    [SerializeField] private CalendarSlideShow calendarSlideShow;
    List<Course> events = new List<Course>();

    private void OnEnable()
    {


    }

    public void InitCalendar()
    {
        Debug.Log("Event Infos");

        events.Clear();

        // Only entries with a start date are converted; an entry without one keeps whatever year,
        // month and day it already had.
        if(RuntimeData.eventInfos.Length > 0)
        {
            foreach (var info in RuntimeData.eventInfos)
            {
                if (info.startDate != null)
                {
                    // The first ten characters are taken as a year-month-day prefix and split on
                    // '-', giving three numeric tokens; a string shorter than ten characters makes
                    // Substring throw, and a non-numeric token makes int.Parse throw.
                    var tokens = info.startDate.Substring(0, 10).Split('-');
                    info.year = int.Parse(tokens[0]);
                    info.month = int.Parse(tokens[1]);
                    info.day = int.Parse(tokens[2]);
                }
            }
        }

        // Runs after the dates are filled in, so the Calendar sees the parsed year, month and day;
        // if no Calendar sits on this object the call is skipped.
        GetComponent<Calendar>()?.InitialCalendarUpdate();
        return;
    }
}
