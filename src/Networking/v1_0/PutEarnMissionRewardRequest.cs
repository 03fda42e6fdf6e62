/*
 * Sends a mission id as JSON to Domain + "api/mission-player/earn-reward", marked as carrying the
 * Authorization header.
 */
using System;
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;

namespace Networking.v1_0
{
    [Path("api/mission-player/earn-reward")]
    public class PutEarnMissionRewardRequest : Networking.RequestBase<PutEarnMissionRewardRequest.PutObject, PutEarnMissionRewardRequest.ResponseObject>
    {
        public override bool IsAuthorize => true;

        [Serializable]
        public class PutObject
        {
            /// <summary>
            /// SetPostData(new PutObject { Id = 5 }) sends {"id":5} with content type
            /// application/json.
            /// </summary>
            [JsonProperty("id")] public int Id;
        }

        [Serializable]
        public class ResponseObject : ResponceObjectBase
        {
        }
    }
}
