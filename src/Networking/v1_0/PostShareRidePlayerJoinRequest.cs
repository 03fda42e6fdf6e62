/*
 * Authorized request whose full address is Domain + "api/share-ride/" + the suffix, e.g. id 3
 * gives ".../api/share-ride/3/players/join".
 */
using System;
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;

namespace Networking.v1_0
{
    /// <summary>
    /// "{id}/players/join" is appended to the path; no body.
    /// </summary>
    [Path("api/share-ride/")]
    public class PostShareRidePlayerJoinRequest : Networking.RequestBase<PostShareRidePlayerJoinRequest.PostObject, PostShareRidePlayerJoinRequest.ResponseObject>
    {
        public override bool IsAuthorize => true;

        [Serializable]
        public class PostObject
        {
        }

        /// <summary>
        /// An empty 2xx reply still yields a ResponseObject, made through its parameterless
        /// constructor.
        /// </summary>
        [Serializable]
        public class ResponseObject : ResponceObjectBase
        {
        }
    }
}
