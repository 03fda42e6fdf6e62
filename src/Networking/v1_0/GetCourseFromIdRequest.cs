/*
 * Fetches one course from Domain + "api/course/" plus the id the caller appends, decoding the body
 * into ResponceObject.course.
 */
using System;
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;

namespace Networking.v1_0
{
    /// <summary>
    /// The id is appended to the path; the body is one course.
    /// </summary>
    [Path("api/course/")]
    public class GetCourseFromIdRequest : Networking.RequestBase<GetCourseFromIdRequest.PostObject, GetCourseFromIdRequest.ResponceObject>
    {
        public override bool IsAuthorize => true;

        /// <summary>
        /// A body of "null" and an empty body both leave course null without an error, so callers
        /// check course as well as ErrorMessage.
        /// </summary>
        public override ResponceObject DeserializeDataToResponseObject =>
            new ResponceObject()
                {course = JsonConvert.DeserializeObject<Course>(Data)};

        [Serializable]
        public class PostObject
        {
        }

        [Serializable]
        public class ResponceObject
        {
            public Course course;
        }
    }
}
