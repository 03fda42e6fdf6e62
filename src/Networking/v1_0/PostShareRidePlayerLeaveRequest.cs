/*
 * Shares its Path with the join request; only the appended suffix differs, e.g. id 3 gives
 * ".../api/share-ride/3/players/leave".
 */
using System;
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;

namespace Networking.v1_0
{
    /// <summary>
    /// "{id}/players/leave" is appended to the path; no body.
    /// </summary>
    [Path("api/share-ride/")]
    public class PostShareRidePlayerLeaveRequest : Networking.RequestBase<PostShareRidePlayerLeaveRequest.PostObject, PostShareRidePlayerLeaveRequest.ResponseObject>
    {
        public override bool IsAuthorize => true;

        /// <summary>
        /// PostObject has no fields, so SetPostData would send "{}"; leaving it unset sends no
        /// body.
        /// </summary>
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
