using System;
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;

namespace Networking.v1_0
{
    /// <summary>
    /// The best training results of all players on the course given by the query parameter
    /// courseId: a top-level array of ResultGame, best first.
    /// </summary>
    [Path("api/course-player/training-best-results")]
    public class GetBestResultsRequest : Networking.RequestBase<GetBestResultsRequest.PostObject, GetBestResultsRequest.ResponceObject>
    {
        public override bool IsAuthorize => true;

        public override ResponceObject DeserializeDataToResponseObject =>
            new ResponceObject()
                {result = JsonConvert.DeserializeObject<ResultGame[]>(Data)};

        [Serializable]
        public class PostObject
        {
        }

        [Serializable]
        public class ResponceObject
        {
            public ResultGame[] result;
        }
    }
}
