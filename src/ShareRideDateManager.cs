/*
 * Converts four pickers to and from a date and time. The time picker holds minutes since midnight.
 * GetDate builds a local time, converts it to UTC, and formats it as ISO 8601 with milliseconds
 * and a Z suffix.
 */
using System;
using UnityEngine;

public class ShareRideDateManager : MonoBehaviour
{
    [SerializeField] DateTimePicker Year;
    [SerializeField] DateTimePicker Month;
    [SerializeField] DateTimePicker Day;
    [SerializeField] DateTimePicker Time;

    public string GetDate()
    {
        // Example: 870 minutes gives hour 14 and minute 30. An impossible date, such as day 30 in
        // February, makes the DateTime constructor throw.
        int hour = Time.CurrentValue / 60;
        int minute = Time.CurrentValue % 60;
        var time = new DateTime(Year.CurrentValue, Month.CurrentValue, Day.CurrentValue, hour, minute, 0);
        // The constructed DateTime has Unspecified kind, which ToUniversalTime treats as local
        // time before converting.
        time = time.ToUniversalTime();
        return time.ToString("yyyy-MM-ddTHH:mm:ss.fffZ");
    }

    public void SetStartDate(DateTime setDate)
    {
        Year.UpdateValue(setDate.Year);
        Month.UpdateValue(setDate.Month);
        Day.UpdateValue(setDate.Day);

        // The reverse of GetDate: 14:30 becomes 14 * 60 + 30 = 870.
        int hourMinute = setDate.Hour * 60 + setDate.Minute;
        Time.UpdateValue(hourMinute);
    }
}
