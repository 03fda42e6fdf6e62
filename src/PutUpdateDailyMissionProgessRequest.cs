/*
 * Request definition for the daily mission player endpoint with authorization; the body holds one
 * integer under the JSON key progress, and the response adds no fields.
 */
using Newtonsoft.Json;
using System.ComponentModel.Design.Serialization;
using Networking.Attributes;

[Networking.Attributes.Path("api/mission-daily-player/")]
public class PutUpdateDailyMissionProgessRequest : Networking.RequestBase<PutUpdateDailyMissionProgessRequest.PutObject, PutUpdateDailyMissionProgessRequest.ResponseObject>
{

    public override bool IsAuthorize => true;

    [System.Serializable]
    public class PutObject
    {
        [JsonProperty("progress")]
        public int Progress;
    }

    [System.Serializable]
    public class ResponseObject : Networking.ResponceObjectBase
    {

    }
}
