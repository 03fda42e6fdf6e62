/*
 * Sends an Android store purchase for a subscription plan as an authorised POST, and reads back a
 * success flag and a message.
 */
using System;
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;

namespace Networking.v1_0.StoreInfo
{
    [Path("api/subscription/android")]
    public class PostAndroidSubscription : Networking.RequestBase<PostAndroidSubscription.PostObject, PostAndroidSubscription.ResponseObject>
    {
        public override bool IsAuthorize => true;

        [Serializable]
        public class PostObject
        {
            /// <summary>
            /// JsonProperty fixes the camelCase keys, so renaming these fields leaves the wire
            /// names unchanged.
            /// </summary>
            [JsonProperty("planId")] public int PlanId;
            [JsonProperty("purchaseToken")] public string PurchaseToken;
        }

        [Serializable]
        public class ResponseObject : ResponceObjectBase
        {
            [JsonProperty("success")] public bool Success;
            [JsonProperty("message")] public string Message;
        }
    }
}
