/*
 * Sends an iOS purchase receipt for a subscription plan as an authorised POST, and reads back a
 * success flag and a message.
 */
using System;
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;

namespace Networking.v1_0.StoreInfo
{
    [Path("api/subscription/ios")]
    public class PostIosSubscription : Networking.RequestBase<PostIosSubscription.PostObject, PostIosSubscription.ResponseObject>
    {
        public override bool IsAuthorize => true;

        [Serializable]
        public class PostObject
        {
            /// <summary>
            /// The plan goes as an int under "planId" and the receipt as one string under
            /// "receipt".
            /// </summary>
            [JsonProperty("planId")] public int PlanId;
            [JsonProperty("receipt")] public string Receipt;
        }

        [Serializable]
        public class ResponseObject : ResponceObjectBase
        {
            [JsonProperty("success")] public bool Success;
            [JsonProperty("message")] public string Message;
        }
    }
}
