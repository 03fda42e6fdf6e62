/*
 * Fetches the bicycles for sale as an authorised request with an empty body, and turns the
 * top-level array in the answer into ResponceObject.bicycles.
 */
using System;
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;

namespace Networking.v1_0.StoreInfo
{
    /// <summary>
    /// Top-level JSON array of bicycles; the query parameter take limits it.
    /// </summary>
    [Path("api/bicycle")]
    public class GetBicycleStoreListRequest : Networking.RequestBase<GetBicycleStoreListRequest.PostObject, GetBicycleStoreListRequest.ResponceObject>
    {
        public override bool IsAuthorize => true;

        /// <summary>
        /// Data is parsed as Bicycle[] directly because the body is a bare array and not an object,
        /// so a body of [] gives an empty array.
        /// </summary>
        public override ResponceObject DeserializeDataToResponseObject =>
            new ResponceObject()
                {bicycles = JsonConvert.DeserializeObject<Bicycle[]>(Data)};

        [Serializable]
        public class PostObject
        {
        }

        [Serializable]
        public class ResponceObject
        {
            public Bicycle[] bicycles;
        }
    }
}
