/*
 * Request definition that sends a login day string and an accumulated login count with
 * authorization; it targets the same path as the daily mission progress request, and its response
 * adds no fields.
 */
using Newtonsoft.Json;
using System.ComponentModel.Design.Serialization;
using Networking.Attributes;


[Networking.Attributes.Path("api/mission-daily-player/")]
public class PutUpdateLoginMissionProgessRequest : Networking.RequestBase<PutUpdateLoginMissionProgessRequest.PutObject, PutUpdateLoginMissionProgessRequest.ResponseObject>
{

    public override bool IsAuthorize => true;

    [System.Serializable]
    public class PutObject
    {
        [JsonProperty("loginDay")]
        public string LoginDay;
        [JsonProperty("loginAccumulated")]
        public int LoginAccumulated; 
    }

    [System.Serializable]
    public class ResponseObject : Networking.ResponceObjectBase
    {

    }
}
