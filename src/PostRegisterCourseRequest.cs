using System;
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;

/// <summary>
/// POST registers the player for an event or race course, DELETE with the same body cancels.
/// </summary>
[Path("api/players/courses")]
public class PostRegisterCourseRequest : Networking.RequestBase<PostRegisterCourseRequest.PostObject, PostRegisterCourseRequest.ResponseObject>
{
    public override bool IsAuthorize => true;

    [Serializable]
    public class PostObject
    {
        [JsonProperty("courseId")] public int CourseId;
    }

    [Serializable]
    public class ResponseObject : ResponceObjectBase
    {
    }
}
