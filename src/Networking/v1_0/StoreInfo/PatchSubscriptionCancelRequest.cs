/*
 * Cancels the player's subscription through an authorised PATCH whose body names the store
 * platform. The answer adds no fields of its own to ResponceObjectBase.
 */
using System;
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;

namespace Networking.v1_0.StoreInfo
{
    /// <summary>
    /// Sent with PATCH; platformType (a number) chooses whose subscription is cancelled.
    /// </summary>
    [Path("api/subscription/cancel")]
    public class PatchSubscriptionCancelRequest : Networking.RequestBase<PatchSubscriptionCancelRequest.PatchObject, PatchSubscriptionCancelRequest.ResponseObject>
    {
        public override bool IsAuthorize => true;

        [Serializable]
        public class PatchObject
        {
            public PlatformType platformType;
        }

        [Serializable]
        public class ResponseObject : ResponceObjectBase
        {
        }

        /// <summary>
        /// Newtonsoft writes these as their numbers by default, so IOS goes out as 1. Changing a
        /// value changes what the server receives.
        /// </summary>
        public enum PlatformType
        {
            WEB = 0,
            IOS = 1,
            ANDROID = 2
        }
    }
}
