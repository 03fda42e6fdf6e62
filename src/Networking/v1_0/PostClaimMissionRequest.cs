using System;
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;

namespace Networking.v1_0
{
    /// <summary>
    /// The mission-player id is appended to the path; no body.
    /// </summary>
    [Path("api/mission-player/claim/")]
    public class PostClaimMissionRequest : Networking.RequestBase<PostClaimMissionRequest.PostObject, PostClaimMissionRequest.ResponseObject>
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
