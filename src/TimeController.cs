/*
 * Tracks local days across app sessions and the seconds left in the current day. JsonDateTime
 * stores a DateTime as a UTC file-time long so that JsonUtility can save it. SaveLastTimeKill
 * writes the current time through FileUtils. On the next Start, the stored time is compared with
 * now by calendar date to raise OnIsNewDay and OnInitDone. While the app runs, it relays the
 * one-second tick and the resume events from TimeLoopController and recomputes TimeToEndDay on
 * each tick.
 */
using System;
using UnityEngine;

[Serializable]
public struct JsonDateTime
{
    /// <summary>
    /// Windows file time, counted in 100 ns units from 1601 UTC; 0 means no time was saved.
    /// </summary>
    public long value;
    public static implicit operator DateTime(JsonDateTime jdt)
    {
        return DateTime.FromFileTimeUtc(jdt.value);
    }
    public static implicit operator JsonDateTime(DateTime dt)
    {
        return new JsonDateTime { value = dt.ToFileTimeUtc() };
    }
}

[Serializable]
public class TimeData
{
    public JsonDateTime data;
}

public class TimeController : SingletonMonoBehaviour<TimeController>
{
    public static Action<float> OnApplicationResume;
    public static Action OnTickUpdate;
    public static Action OnIsNewDay;
    public static Action<TimeSpan> OnInitDone;

    private const string keyLastTime = "Key_Last_Time";

    /// <summary>
    /// When false, TickUpdate skips the end-of-day check and only relays ticks.
    /// </summary>
    [Tooltip("Sử dụng biến kiểm tra có phải ngày mới hay ko?")]
    [SerializeField] private bool isUseCallbackForNewDay = true;

    /// <summary>
    /// Seconds until local midnight, from 86400 at 00:00:00 down to 1 at 23:59:59.
    /// </summary>
    public int TimeToEndDay { get; set; }

    private JsonDateTime timeKillAppData;
    public JsonDateTime LastTimeKillApp
    {
        get
        {
            var strValue = "";
            // Each get reads the stored value again and replaces the cached field; with no saved
            // key it parses a default JsonDateTime, whose value is 0.
            if (FileUtils.HasKey(keyLastTime))
            {
                strValue = FileUtils.GetString(keyLastTime, "");
            }
            else
            {
                strValue = JsonUtility.ToJson(new JsonDateTime());
            }
            timeKillAppData = JsonUtility.FromJson<JsonDateTime>(strValue);
            return timeKillAppData;
        }
        set
        {
            // Only the cache is set here; SaveLastTimeKill writes it to storage.
            timeKillAppData = value;
        }
    }
    private bool isNewDay;
    public bool IsNewDay
    {
        get => isNewDay;
        set
        {
            isNewDay = value;
            if (value)
            {
                Debug.Log("Is New Day = TRUE");
                OnIsNewDay?.Invoke();
            }
        }
    }

    public void SaveLastTimeKill()
    {
        // The setter must run first, because the write below serializes the field it fills.
        LastTimeKillApp = DateTime.Now;
        FileUtils.SetString(keyLastTime, JsonUtility.ToJson(timeKillAppData));
    }

    private void OnEnable()
    {
        TimeLoopController.OnTickUpdate += TickUpdate;
        TimeLoopController.OnApplicationResume += ApplicationResume;
    }
    private void OnDisable()
    {
        TimeLoopController.OnTickUpdate -= TickUpdate;
        TimeLoopController.OnApplicationResume -= ApplicationResume;
    }

    private void Start()
    {
        // With no saved time there is no earlier session to compare, so neither event fires.
        if (LastTimeKillApp.value == 0)
        {
            return;
        }

        var differenceTime = SubTimeFromOldToNow(LastTimeKillApp);
        TimeToEndDay = GetTimeToEndDay(DateTime.Now);

        // Dates are compared, not elapsed time: a time saved at 23:00 and a start at 01:00 on the
        // next UTC day give Days = 1 after two hours.
        if (differenceTime.Days >= 1)
        {
            IsNewDay = true;
        }

        OnInitDone.Invoke(differenceTime);
    }

    private void TickUpdate()
    {
        if (isUseCallbackForNewDay)
        {
            TimeToEndDay = GetTimeToEndDay(DateTime.Now);
            // Only a tick that lands exactly on the day's last second (value 1) marks a new day.
            if (TimeToEndDay == 1) //23:59:59 
            {
                IsNewDay = true;
            }
        }
        OnTickUpdate?.Invoke();
    }
    private void ApplicationResume(float deltaTime)
    {
        OnApplicationResume?.Invoke(deltaTime);
    }

    public static TimeSpan SubTimeFromOldToNow(DateTime old)
    {
        // Casting now through JsonDateTime turns it into UTC, matching the saved value, so both
        // dates are UTC calendar days.
        return ((DateTime)(JsonDateTime)DateTime.Now).Date - old.Date;
    }

    public static int GetTimeToEndDay(DateTime now)
    {
        int totalSecondDay = 86400;
        // At 18:30:00 this gives 86400 - (64800 + 1800) = 19800 seconds left.
        int totalSecondNow = now.Hour * 3600 + now.Minute * 60 + now.Second;
        return (totalSecondDay - totalSecondNow);
    }
}
