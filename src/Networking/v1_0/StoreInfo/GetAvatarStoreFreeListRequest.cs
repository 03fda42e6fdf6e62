/*
 * Fetches the free avatar list with IsAuthorize false, since the list is needed before login. The
 * answer's object is parsed whole into an AvatarStoreResponse and wrapped in
 * ResponceObject.result.
 */
using System;
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;

namespace Networking.v1_0.StoreInfo
{
    /// <summary>
    /// The free avatars offered at registration, before any login: {"items": [...]}.
    /// </summary>
    [Path("api/avatar/free")]
    public class GetAvatarStoreFreeListRequest : Networking.RequestBase<GetAvatarStoreFreeListRequest.PostObject, GetAvatarStoreFreeListRequest.ResponceObject>
    {
        public override bool IsAuthorize => false;

        /// <summary>
        /// The whole body maps to AvatarStoreResponse, so the "items" key is read there and not
        /// here. Each read of this property yields a new instance.
        /// </summary>
        public override ResponceObject DeserializeDataToResponseObject =>
            new ResponceObject()
                {result = JsonConvert.DeserializeObject<AvatarStoreResponse>(Data)};

        [Serializable]
        public class PostObject
        {
        }

        [Serializable]
        public class ResponceObject
        {
            public AvatarStoreResponse result;
        }
    }
}
