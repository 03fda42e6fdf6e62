/*
 * Sends the current and new password as a JSON body to Domain + "api/change-password", marked as
 * carrying the Authorization header.
 */
using System;
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;

namespace Networking.v1_0
{
    [Path("api/change-password")]
    public class PostChangePasswordRequest : Networking.RequestBase<PostChangePasswordRequest.PostObject, PostChangePasswordRequest.ResponseObject>
    {
        public override bool IsAuthorize => true;

        [Serializable]
        public class PostObject
        {
            /// <summary>
            /// SetPostData writes these as {"password":...,"newPassword":...}; a null field is
            /// written as null.
            /// </summary>
            [JsonProperty("password")] public string Password;
            [JsonProperty("newPassword")] public string NewPassword;
        }

        [Serializable]
        public class ResponseObject : ResponceObjectBase
        {
        }
    }
}
