/*
 * Request definition for the share-rides endpoint with authorization, carrying a ride's title,
 * description, start time, player limits, voice chat flag, thumbnail, course and bonus settings;
 * the response adds no fields.
 */
using Newtonsoft.Json;
using System.ComponentModel.Design.Serialization;
using Networking.Attributes;

[Networking.Attributes.Path("api/share-rides/")]
public class PutUpdateShareRideRequest : Networking.RequestBase<PutUpdateShareRideRequest.PutObject, PutUpdateShareRideRequest.ResponseObject>
{
    public override bool IsAuthorize => true;

    public class PutObject
    {
        [JsonProperty("title")]
        public string Title;
        [JsonProperty("description")]
        public string Description;
        /// <summary>
        /// Start time is sent as a string, in whatever format the caller builds.
        /// </summary>
        [JsonProperty("startAt")]
        public string StartAt;
        [JsonProperty("maxPlayer")]
        public int MaxPlayer;
        [JsonProperty("minPlayer")]
        public int MinPlayer;
        [JsonProperty("isActiveVoiceChat")]
        public bool IsActiveVoiceChat;
        [JsonProperty("thumbnailUrl")]
        public string ThumbnailUrl;
        [JsonProperty("courseId")]
        public int CourseId;
        /// <summary>
        /// Typed as object so that a number or null can be sent; Required.AllowNull lets the value
        /// be null but makes the key mandatory when this type is read from JSON.
        /// </summary>
        [JsonProperty("targetTime", Required = Required.AllowNull)]
        public object TargetTime;
        [JsonProperty("scoreBonusOnTargetTime", Required = Required.AllowNull)]
        public object ScoreBonusOnTargetTime;
        [JsonProperty("scoreBonusOnFinish", Required = Required.AllowNull)]
        public object ScoreBonusOnFinish;
        [JsonProperty("isBonusScoreByPosition")]
        public bool IsBonusScoreByPosition;
    }

    [System.Serializable]
    public class ResponseObject : Networking.ResponceObjectBase
    {

    }
}
