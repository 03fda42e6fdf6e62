/*
 * Defines the request for api/images/top/display, with IsAuthorize set to false, and reads its
 * JSON array body into TopImageInfo records in imageInfos.
 */
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;


[Path("api/images/top/display")]

public class GetTopDisplayRequest : RequestBase<GetTopDisplayRequest.PostObject, GetTopDisplayRequest.ResponceObject>
{
    [System.Serializable]

    public class PostObject
    {
    }
    public override bool IsAuthorize => false;
    [System.Serializable]
    public class ResponceObject
    {
        public TopImageInfo[] imageInfos;
    }
    public override ResponceObject DeserializeDataToResponseObject
    {
        get
        {
            var responceObject = new ResponceObject();
            // The start and end times in each TopImageInfo stay strings; nothing here parses them
            // or filters entries by date.
            responceObject.imageInfos = JsonConvert.DeserializeObject<TopImageInfo[]>(Data);
            return responceObject;
        }
    }

}
