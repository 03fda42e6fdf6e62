using System;
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;

namespace Networking.v1_0
{
    /// <summary>
    /// Sent with PUT: the token travels as a query parameter, the new password in the body.
    /// </summary>
    [Path("api/reset-password")]
    public class PutResetPassword : Networking.RequestBase<PutResetPassword.PostObject, PutResetPassword.ResponseObject>
    {
        public override bool IsAuthorize => false;

        [Serializable]
        public class PostObject
        {
            [JsonProperty("password")] public string Password;
        }

        [Serializable]
        public class ResponseObject : ResponceObjectBase
        {
            [JsonProperty("success")] public bool Success;
        }
    }
}
