/*
 * Sends an authorized request to Domain + "api/logout"; a 2xx reply, even one with no body, yields
 * an empty ResponseObject.
 */
using System;
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;

namespace Networking.v1_0
{
    [Path("api/logout")]
    public class PostLogoutRequest : Networking.RequestBase<PostLogoutRequest.PostObject, PostLogoutRequest.ResponseObject>
    {
        public override bool IsAuthorize => true;

        [Serializable]
        public class PostObject
        {
        }

        [Serializable]
        public class ResponseObject : ResponceObjectBase
        {
        }
    }
}
