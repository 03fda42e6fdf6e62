/*
 * Creates a share ride as an authorised POST. The body carries the title, start time, player
 * limits, voice chat switch, course, points and score bonuses, and the answer returns the new
 * ride's id.
 */
using System;
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;

/// <summary>
/// Creates a share ride hosted by the player; the answer holds the new ride's id.
/// </summary>
[Path("api/share-rides")]
public class PostCreateShareRideRequest : Networking.RequestBase<PostCreateShareRideRequest.PostObject, PostCreateShareRideRequest.ResponseObject>
{
    public override bool IsAuthorize => true;

    [Serializable]
    public class PostObject
    {
        [JsonProperty("title")] public string Title;
        [JsonProperty("description")] public string Description;
        [JsonProperty("startAt")] public string StartAt;
        /// <summary>
        /// MaxPlayer and MinPlayer go out as separate ints. Nothing here checks that the minimum is
        /// not above the maximum.
        /// </summary>
        [JsonProperty("maxPlayer")] public int MaxPlayer;
        [JsonProperty("minPlayer")] public int MinPlayer;
        [JsonProperty("isActiveVoiceChat")] public bool IsActiveVoiceChat;
        [JsonProperty("thumbnailUrl")] public string ThumbnailURL;
        [JsonProperty("courseId")] public int CourseId;
        [JsonProperty("points")] public int[] Points;
        /// <summary>
        /// These three are typed object so a caller can put a number or null there.
        /// Required.AllowNull accepts null for them.
        /// </summary>
        [JsonProperty("targetTime", Required = Required.AllowNull)] public object TargetTime;
        [JsonProperty("scoreBonusOnTargetTime", Required = Required.AllowNull)] public object ScoreBonusOnTargetTime;
        [JsonProperty("scoreBonusOnFinish", Required = Required.AllowNull)] public object ScoreBonusOnFinish;
        [JsonProperty("isBonusScoreByPosition")] public bool IsBonusScoreByPosition;
    }

    [Serializable]
    public class ResponseObject : ResponceObjectBase
    {
        /// <summary>
        /// The id of the created ride, read from "id".
        /// </summary>
        [JsonProperty("id")] public int Id;
    }
}
