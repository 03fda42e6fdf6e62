/*
 * Defines the profile shape read by GetUserInfoRequest and PutUserInfoRequest. UserInfo nests a
 * best record, per-period totals and a subscription, each filled from JSON by field name.
 */
using Newtonsoft.Json;
using System;

[Serializable]
public class UserInfo {
    public string tid;
    public int userId;
    public string iconUrl;
    public string username;
    public string nickname;
    public string title;
    public int status;
    /// <summary>
    /// The birthDay, createdAt and updatedAt values stay strings; nothing here parses them as
    /// dates.
    /// </summary>
    public string birthDay;
    public int gender;
    public int height;
    public float weight;
    public int nationalityId;
    public string introduction;
    public int rankId;
    public int point;
    public int pointRank;
    public float totalDistance;
    public float totalCalories;
    public float totalTime;

    public int cameraId;

    public string appVersion;
    public int iconId;
    public int jerseyId;
    public int teamId;
    public int bicycle;
    public string createdAt;
    public string updatedAt;
    public Garage garage;
    public BestRecord best;
    public ComboInforRace total;
    public SubscriptionInfo subscription;
    public int isTest;
    public bool isHost;
}
[Serializable]
public class BestRecord {
    public float mileages;
    public float calories;
    /// <summary>
    /// Here time is a long, while InforRace.time is a float.
    /// </summary>
    public long time;
    public int powerMax;
    public int speedMax;
    public int pwr;
}
public class InforRace
{
     public float mileages;
    public float calories;
    public float time;
}
/// <summary>
/// Holds the same InforRace totals for four periods: total, monthly, weekly and today.
/// </summary>
public class ComboInforRace{
    public InforRace total;
    public InforRace monthly;
    public InforRace weekly;
    public InforRace today;
}

[Serializable]
public class SubscriptionInfo{
    public int id;
    public SubscriptionStatus status;
    public string expiredTime;
    public string updatedTime;
    public int type;
    public Plan plan;
}
