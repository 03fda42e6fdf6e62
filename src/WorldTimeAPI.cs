using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The current time and the parsing of the server's date strings, both in local time so that
/// they compare with each other.
/// </summary>
public class WorldTimeAPI
{
    private static WorldTimeAPI instance;

    public static WorldTimeAPI Instance => instance ?? (instance = new WorldTimeAPI());

    public DateTime GetCurrentDateTime()
    {
        return DateTime.Now;
    }

    /// <summary>
    /// Reads an ISO 8601 date such as "2021-05-01T10:00:00.000Z"; one with a zone or offset is
    /// turned into local time, one without is taken as local. A text that is not a date gives
    /// DateTime.MinValue.
    /// </summary>
    public DateTime ParseDateTime(string dateTime)
    {
        if (DateTime.TryParse(dateTime, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out var result))
        {
            return result;
        }
        Debug.LogWarning($"ParseDateTime: not a date: '{dateTime}'");
        return DateTime.MinValue;
    }
}
