/*
 * Reads the number of avatars from "api/avatar/count" as an authorised request with an empty body,
 * and turns the JSON answer into a ResponceObject that holds only the count.
 */
using System;
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;

namespace Networking.v1_0.StoreInfo
{
    /// <summary>
    /// The body is an object {"count": n}.
    /// </summary>
    [Path("api/avatar/count")]
    public class GetAvatarCountRequest : Networking.RequestBase<GetAvatarCountRequest.PostObject, GetAvatarCountRequest.ResponceObject>
    {
        public override bool IsAuthorize => true;

        /// <summary>
        /// Each read of this property parses Data again and builds a new object, so a body of
        /// {"count": 5} gives count 5 every time it is read.
        /// </summary>
        public override ResponceObject DeserializeDataToResponseObject =>
            new ResponceObject()
                {count = JsonConvert.DeserializeObject<Amount>(Data).count};

        [Serializable]
        public class PostObject
        {
        }

        [Serializable]
        public class ResponceObject
        {
            public int count;
        }
    }
}
