/*
 * Authorized request to Domain + "api/mission-player/claim-all" whose answer carries no fields the
 * client reads.
 */
using System;
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;

namespace Networking.v1_0
{
    /// <summary>
    /// Claims every completed mission; no body.
    /// </summary>
    [Path("api/mission-player/claim-all")]
    public class PostClaimAllMissionRequest : Networking.RequestBase<PostClaimAllMissionRequest.PostObject, PostClaimAllMissionRequest.ResponseObject>
    {
        public override bool IsAuthorize => true;

        /// <summary>
        /// Without SetPostData, body stays null and Send attaches no upload handler, so nothing is
        /// uploaded.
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
