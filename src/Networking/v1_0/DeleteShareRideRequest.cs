using System;
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;

namespace Networking.v1_0
{
    /// <summary>
    /// Sent with DELETE; the ride id is appended to the path.
    /// </summary>
    [Path("api/share-rides/")]
    public class DeleteShareRideRequest : Networking.RequestBase<DeleteShareRideRequest.PostObject, DeleteShareRideRequest.ResponseObject>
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
