/*
 * Defines data shapes for a ride record and are filled only by JSON deserialization; nothing here
 * sends a request. PlayerRecord holds one ride's totals, float arrays for speed, power, cadence,
 * heart rate and lactic acid, and the avatar and bicycle used. It nests a RecordPlayerInfo that
 * describes the rider together with garage, best record, totals and subscription.
 */
using System;
using Newtonsoft.Json;
using Networking.Attributes;
using UnityEngine;

#region DATA FORMAT

// Record
[Serializable]
public class PlayerRecord : BaseData
{
    public int id;
    public int userId;
    public int courseId;
    public float calories;
    public float mileages;
    public float time;
    /// <summary>
    /// These arrays are independent fields, and nothing here requires them to share a length.
    /// </summary>
    public float[] speed;
    public float[] power;
    public float[] cadence;
    public float[] heartRate;
    public float[] lacticAcid;
    public float powerMax;
    public float speedMax;
    public int ranking;
    public float pwr;
    /// <summary>
    /// Typed as object, so Newtonsoft stores whatever token arrives: an integer becomes a long, a
    /// string stays a string, null stays null, and an object or array becomes a JToken.
    /// </summary>
    public object itemNumber;
    public object item1Id;
    public object item2Id;
    public object item3Id;
    public string createdAt;
    public int avatarId;
    public int bicycleId;
    public string bicycleFrameColor;
    public float distance;
    public bool isFinish;
    public object shareRideId;
    public RecordPlayerInfo player;
}

// Player at record
public class RecordPlayerInfo
{
    public string tid;
    public int userId;
    public string iconUrl;
    public string username;
    public string nickname;
    public string title;
    public int status;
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
    public PlayerScore rankPlayer;
}
#endregion
