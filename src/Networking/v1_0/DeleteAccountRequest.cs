/*
 * Addresses Domain + "api/profile" with the caller's method and is marked as carrying the
 * Authorization header; neither the body nor the answer has fields.
 */
using System;
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;

namespace Networking.v1_0
{
    /// <summary>
    /// Sent with DELETE: removes the logged-in account.
    /// </summary>
    [Path("api/profile")]
    public class DeleteAccountRequest : Networking.RequestBase<DeleteAccountRequest.PostObject, DeleteAccountRequest.ResponseObject>
    {
        public override bool IsAuthorize => true;

        [Serializable]
        public class PostObject
        {
        }

        /// <summary>
        /// A 2xx answer with an empty body still gives a new ResponseObject, not null.
        /// </summary>
        [Serializable]
        public class ResponseObject : ResponceObjectBase
        {
        }
    }
}
