using System;
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;

namespace Networking.v1_0
{
    /// <summary>
    /// Asks for a password-reset mail; GetResetPassword then checks its token and PutResetPassword
    /// sets the new password.
    /// </summary>
    [Path("api/reset-password")]
    public class PostResetPassword : Networking.RequestBase<PostResetPassword.PostObject, PostResetPassword.ResponseObject>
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
        }
    }
}
