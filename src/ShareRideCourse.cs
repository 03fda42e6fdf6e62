/*
 * Describes a shared-ride event that wraps a Course with a host, player limits and optional bonus
 * settings. The three JsonIgnore properties read the nullable fields with 0 in place of null.
 * IsOwnHost compares hostId with RuntimeData.user.info.userId. Clone and CopyData work on
 * references rather than deep copies.
 */
using System;
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;
using UnityEngine;

[Serializable]
public class ShareRideCourse :ICloneable
{
    /// <summary>
    /// The ??= operator writes 0 back into targetTime when it is null, so reading the property
    /// changes the field that gets serialized.
    /// </summary>
    [JsonIgnore]
    public int TargetTime => targetTime ??= 0;
    [JsonIgnore]
    public int ScoreBonusOnFinish => scoreBonusOnFinish ??= 0;
    [JsonIgnore]
    public int ScoreBonusOnTargetTime => scoreBonusOnTargetTime ??= 0;

    public int id;
    public string title;
    public string description;
    public string startAt;
    public string finishAt;
    public int maxPlayer;
    public int minPlayer;
    public bool isActiveVoiceChat;
    public string thumbnailUrl;
    public int status;
    public Course course;
    public int hostId;
    public UserInfo userHost;
    public int? targetTime;
    public bool isBonusScoreByPosition;
    public int? scoreBonusOnFinish;
    public int? scoreBonusOnTargetTime;
    public string thumbnailName;
    public string slopeType;
    public bool isUserJoined;
    public bool IsOwnHost => hostId == RuntimeData.user.info.userId;
    /// <summary>
    /// MemberwiseClone is shallow, so the copy shares its course and userHost instances with the
    /// original.
    /// </summary>
    public object Clone()
    {
        return this.MemberwiseClone();
    }
}

public static class ShareRideCourseExt
{
    /// <summary>
    /// Only course is copied, and afterward both objects share the same Course instance.
    /// </summary>
    public static void CopyData(this ShareRideCourse shareRideCourse, ShareRideCourse newShareRideCourse)
    {
        shareRideCourse.course = newShareRideCourse.course;
    }
}
