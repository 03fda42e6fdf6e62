/*
 * Defines the authorized request for api/course-player/result and parses its JSON object body into
 * one QuickLeaveResult, held in ResultsQuickLeave.
 */
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;
[Path("api/course-player/result")]
public class GetResultCoursePlayerRequest : RequestBase<GetResultCoursePlayerRequest.PostObject, GetResultCoursePlayerRequest.ResponceObject>
{
    [System.Serializable]
    public class PostObject
    {
    }
    public override bool IsAuthorize => true;
    [System.Serializable]
    public class ResponceObject
    {
        public QuickLeaveResult ResultsQuickLeave;

    }
    public override ResponceObject DeserializeDataToResponseObject
    {
        get
        {
            var responceObject = new ResponceObject();
            // The body is read as a single object, not as the QuickLeaveResultData envelope with
            // its data array. A JSON null body leaves ResultsQuickLeave null.
            responceObject.ResultsQuickLeave =
                JsonConvert.DeserializeObject<QuickLeaveResult>(Data);
            return responceObject;
        }
    }
}
