/*
 * Defines the authorized request for api/course-player/best-result. It parses the JSON body held
 * in Data into a single BestResult, wrapped in ResponceObject.
 */
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;
[Path("api/course-player/best-result")]

public class GetBestResult : RequestBase<GetBestResult.PostObject, GetBestResult.ResponceObject>
{
    [System.Serializable]
    public class PostObject
    {
    }
    public override bool IsAuthorize => true;
    [System.Serializable]
    public class ResponceObject
    {
        public BestResult result;

    }
    public override ResponceObject DeserializeDataToResponseObject
    {
        get
        {
            // Each read of this property parses Data again and builds a new wrapper. A JSON null
            // body leaves result null.
            var responceObject = new ResponceObject();
            responceObject.result =
                JsonConvert.DeserializeObject<BestResult>(Data);
            return responceObject;
        }
    }
}
