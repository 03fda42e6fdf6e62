/*
 * Defines the authorized request for api/players/courses/2 and stores its JSON array body, parsed
 * as Course records, in raceInfos.
 */
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;
[Path("api/players/courses/2")]
public class GetRegisteredRaceRequest : RequestBase<GetRegisteredRaceRequest.PostObject, GetRegisteredRaceRequest.ResponceObject>
{
    [System.Serializable]

    public class PostObject
    {

    }
    public override bool IsAuthorize => true;
    [System.Serializable]

    public class ResponceObject
    {
        public Course[] raceInfos;
    }
    public override ResponceObject DeserializeDataToResponseObject
    {
        get
        {
            var responceObject = new ResponceObject();
            // A JSON null body leaves raceInfos null and [] leaves it empty, so callers must
            // handle both cases before iterating.
            responceObject.raceInfos = JsonConvert.DeserializeObject<Course[]>(Data);
            return responceObject;
        }
    }

}
