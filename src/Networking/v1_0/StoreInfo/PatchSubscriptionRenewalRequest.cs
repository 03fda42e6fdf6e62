/*
 * Asks for subscription renewal through an authorised PATCH. The body type is empty and the answer
 * adds nothing to ResponceObjectBase.
 */
using System;
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;

namespace Networking.v1_0.StoreInfo
{
    /// <summary>
    /// Sent with PATCH and no body.
    /// </summary>
    [Path("api/subscription/renewal")]
    public class PatchSubscriptionRenewalRequest : Networking.RequestBase<PatchSubscriptionRenewalRequest.PatchObject, PatchSubscriptionRenewalRequest.ResponseObject>
    {
        public override bool IsAuthorize => true;

        /// <summary>
        /// Has no fields and fills only RequestBase's body type parameter.
        /// </summary>
        [Serializable]
        public class PatchObject
        {
        }

        [Serializable]
        public class ResponseObject : ResponceObjectBase
        {
        }
    }
}
