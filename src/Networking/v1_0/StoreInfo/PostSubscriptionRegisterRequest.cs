/*
 * Starts a subscription payment for one plan as an authorised POST. The answer's object is parsed
 * as a PaymentInfo whose code names the transaction.
 */
using System;
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;

namespace Networking.v1_0.StoreInfo
{
    /// <summary>
    /// Starts a subscription payment; the body is the PaymentInfo object itself.
    /// </summary>
    [Path("api/subscription/register")]
    public class PostSubscriptionRegisterRequest : Networking.RequestBase<PostSubscriptionRegisterRequest.PostObject, PostSubscriptionRegisterRequest.ResponceObject>
    {
        public override bool IsAuthorize => true;

        /// <summary>
        /// The body is parsed as PaymentInfo itself and not wrapped, so {"code": ...} fills
        /// paymentInfo.code. Each read of this property parses Data again.
        /// </summary>
        public override ResponceObject DeserializeDataToResponseObject =>
            new ResponceObject()
                {paymentInfo = JsonConvert.DeserializeObject<PaymentInfo>(Data)};

        [Serializable]
        public class PostObject
        {
            [JsonProperty("planId")] public int PlanId;
        }

        [Serializable]
        public class ResponceObject
        {
            public PaymentInfo paymentInfo;
        }
    }
}
