/*
 * Fetches the free bicycle list with IsAuthorize false, since the list is needed before login. The
 * answer's object is parsed whole into a BicycleStoreResponse and wrapped in
 * ResponceObject.result.
 */
using System;
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;

namespace Networking.v1_0.StoreInfo
{
    /// <summary>
    /// The free bicycles offered at registration, before any login: {"items": [...]}.
    /// </summary>
    [Path("api/bicycle/free")]
    public class GetBicycleStoreFreeListRequest : Networking.RequestBase<GetBicycleStoreFreeListRequest.PostObject, GetBicycleStoreFreeListRequest.ResponceObject>
    {
        public override bool IsAuthorize => false;

        /// <summary>
        /// The whole body maps to BicycleStoreResponse, so the "items" key is read there and not
        /// here. Each read of this property yields a new instance.
        /// </summary>
        public override ResponceObject DeserializeDataToResponseObject =>
            new ResponceObject()
                {result = JsonConvert.DeserializeObject<BicycleStoreResponse>(Data)};

        [Serializable]
        public class PostObject
        {
        }

        [Serializable]
        public class ResponceObject
        {
            public BicycleStoreResponse result;
        }
    }
}
