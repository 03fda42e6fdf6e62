/*
 * Request definition for the weekly mission player endpoint, sent with authorization, carrying one
 * integer progress value and expecting a response with no fields of its own.
 */
using Newtonsoft.Json;
using System.ComponentModel.Design.Serialization;
using Networking.Attributes;

[Path("api/mission-weekly-player/")]
public class PutUpdatWeeklyMissionProgessRequest : Networking.RequestBase<PutUpdatWeeklyMissionProgessRequest.PutObject, PutUpdatWeeklyMissionProgessRequest.ResponseObject>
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
