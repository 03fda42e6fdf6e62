using System;
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;

namespace Networking.v1_0
{
    /// <summary>
    /// Records filtered by the optional query parameters courseId and shareRideId, at most take:
    /// a top-level array of PlayerRecord.
    /// </summary>
    [Path("api/course-player/record")]
    public class GetCourseRecordRequest : Networking.RequestBase<GetCourseRecordRequest.PostObject, GetCourseRecordRequest.ResponceObject>
    {
        public override bool IsAuthorize => true;

        public override ResponceObject DeserializeDataToResponseObject =>
            new ResponceObject()
                {records = JsonConvert.DeserializeObject<PlayerRecord[]>(Data)};

        [Serializable]
        public class PostObject
        {
        }

        [Serializable]
        public class ResponceObject
        {
            public PlayerRecord[] records;
        }
    }
}
