/*
 * Sent without the Authorization header; the token and email go in through AddParam, which escapes
 * each and joins them with ? and &.
 */
using System;
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;

namespace Networking.v1_0
{
    /// <summary>
    /// Sent with GET and the query parameters token and email.
    /// </summary>
    [Path("api/register/token-verify")]
    public class PostTokenVerifyRequest : Networking.RequestBase<PostTokenVerifyRequest.PostObject, PostTokenVerifyRequest.ResponseObject>
    {
        public override bool IsAuthorize => false;

        [Serializable]
        public class PostObject
        {
        }

        [Serializable]
        public class ResponseObject : ResponceObjectBase
        {
            /// <summary>
            /// Stays false when absent from the JSON or when the body is empty.
            /// </summary>
            [JsonProperty("success")] public bool Success;
        }
    }
}
