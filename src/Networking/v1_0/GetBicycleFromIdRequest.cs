/*
 * Fetches one bicycle from Domain + "api/bicycle/" followed by the id, e.g. ".../api/bicycle/7",
 * decoding the object body into ResponceObject.bicycle.
 */
using System;
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;

namespace Networking.v1_0
{
    /// <summary>
    /// The id is appended to the path; the body is one bicycle.
    /// </summary>
    [Path("api/bicycle/")]
    public class GetBicycleFromIdRequest : Networking.RequestBase<GetBicycleFromIdRequest.PostObject, GetBicycleFromIdRequest.ResponceObject>
    {
        public override bool IsAuthorize => true;

        /// <summary>
        /// Send calls this only for a non-empty 2xx body and catches its JSON errors into
        /// ErrorMessage; an empty body leaves bicycle null.
        /// </summary>
        public override ResponceObject DeserializeDataToResponseObject =>
            new ResponceObject()
                {bicycle = JsonConvert.DeserializeObject<Bicycle>(Data)};

        [Serializable]
        public class PostObject
        {
        }

        [Serializable]
        public class ResponceObject
        {
            public Bicycle bicycle;
        }
    }
}
