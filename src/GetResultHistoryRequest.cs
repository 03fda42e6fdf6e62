/*
 * Defines the authorized request for api/course-player/history and reads its JSON array body into
 * ResultGame records stored in results.
 */
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;
[Path("api/course-player/history")]
public class GetResultHistoryRequest : RequestBase<GetResultHistoryRequest.PostObject, GetResultHistoryRequest.ResponceObject>
{
    [System.Serializable]

    public class PostObject
    {
    }
    public override bool IsAuthorize => true;
    [System.Serializable]

    public class ResponceObject
    {
        public ResultGame[] results;
    }
    public override ResponceObject DeserializeDataToResponseObject
    {
        get
        {
            var responceObject = new ResponceObject();
            // Unlike QuickLeaveResultData, which wraps ResultGame records in a data field, this
            // expects the array itself as the body.
            responceObject.results =
                JsonConvert.DeserializeObject<ResultGame[]>(Data);
            return responceObject;
        }
    }
}
