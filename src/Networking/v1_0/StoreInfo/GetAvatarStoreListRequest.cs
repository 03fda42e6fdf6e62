/*
 * Fetches the avatars for sale as an authorised request with an empty body, and turns the
 * top-level array in the answer into ResponceObject.avatars.
 */
using System;
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;

namespace Networking.v1_0.StoreInfo
{
    /// <summary>
    /// Top-level JSON array of avatars (shirts); the query parameter take limits it.
    /// </summary>
    [Path("api/avatar")]
    public class GetAvatarStoreListRequest : Networking.RequestBase<GetAvatarStoreListRequest.PostObject, GetAvatarStoreListRequest.ResponceObject>
    {
        public override bool IsAuthorize => true;

        /// <summary>
        /// Data is parsed as Avatar[] directly because the body is a bare array and not an object,
        /// so a body of [] gives an empty array.
        /// </summary>
        public override ResponceObject DeserializeDataToResponseObject =>
            new ResponceObject()
                {avatars = JsonConvert.DeserializeObject<Avatar[]>(Data)};

        [Serializable]
        public class PostObject
        {
        }

        [Serializable]
        public class ResponceObject
        {
            public Avatar[] avatars;
        }
    }
}
