using System;
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;

namespace Networking.v1_0
{
    /// <summary>
    /// The player's best training result on the course given by the query parameter courseId:
    /// one ResultGame object.
    /// </summary>
    [Path("api/course-player/training-best-result")]
    public class GetBestResultRequest : Networking.RequestBase<GetBestResultRequest.PostObject, GetBestResultRequest.ResponceObject>
    {
        public override bool IsAuthorize => true;

        public override ResponceObject DeserializeDataToResponseObject =>
            new ResponceObject()
                {result = JsonConvert.DeserializeObject<ResultGame>(Data)};

        [Serializable]
        public class PostObject
        {
        }

        [Serializable]
        public class ResponceObject
        {
            public ResultGame result;
        }
    }
}
