using System;
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;

namespace Networking.v1_0
{
    /// <summary>
    /// Asks the server to send a verification token to the address. RegisterScreen takes a null
    /// Id as "the address is free"; a used address must answer with an error status.
    /// </summary>
    [Path("api/register/email-verify")]
    public class PostEmailVerifyRequest : Networking.RequestBase<PostEmailVerifyRequest.PostObject, PostEmailVerifyRequest.ResponseObject>
    {
        public override bool IsAuthorize => false;

        [Serializable]
        public class PostObject
        {
            [JsonProperty("email")] public string Email;
        }

        [Serializable]
        public class ResponseObject : ResponceObjectBase
        {
            [JsonProperty("id")] public string Id;
        }
    }
}
