/*
 * Defines the authorized request for api/players/courses/1 and reads its JSON array body as Course
 * records in eventInfos.
 */
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;
/// <summary>
/// Differs from GetRegisteredRaceRequest only in the final path segment, 1 here and 2 there. Both
/// parse the same Course array shape.
/// </summary>
[Path("api/players/courses/1")]
public class GetRegisteredEventRequest : RequestBase<GetRegisteredEventRequest.PostObject, GetRegisteredEventRequest.ResponceObject>
{
    [System.Serializable]

    public class PostObject
    {
    }
    public override bool IsAuthorize => true;

    [System.Serializable]

    public class ResponceObject
    {
        public Course[] eventInfos;
    }
    public override ResponceObject DeserializeDataToResponseObject
    {
        get
        {
            var responceObject = new ResponceObject();
            responceObject.eventInfos = JsonConvert.DeserializeObject<Course[]>(Data);
            return responceObject;
        }

    }
}
