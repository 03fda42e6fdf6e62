/*
 * Reads the course count from Domain + "api/course/count", wrapping the numeric body in
 * ResponceObject.
 */
using System;
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;

namespace Networking.v1_0
{
    /// <summary>
    /// The body is a bare JSON number.
    /// </summary>
    [Path("api/course/count")]
    public class GetCourseCountRequest : Networking.RequestBase<GetCourseCountRequest.PostObject, GetCourseCountRequest.ResponceObject>
    {
        public override bool IsAuthorize => true;

        /// <summary>
        /// A body of "42" gives courseCount 42; an empty body skips this and yields courseCount 0,
        /// and a non-numeric body fails decoding and sets ErrorMessage.
        /// </summary>
        public override ResponceObject DeserializeDataToResponseObject =>
            new ResponceObject()
                {courseCount = JsonConvert.DeserializeObject<int>(Data)};

        [Serializable]
        public class PostObject
        {
        }

        [Serializable]
        public class ResponceObject
        {
            public int courseCount;
        }
    }
}
