/*
 * Defines the authorized request for api/ranking-point/condition/count, whose JSON body is a bare
 * number that becomes ResponceObject.count.
 */
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;
[Path("api/ranking-point/condition/count")]

public class GetRankingPointConditionCountRequest : RequestBase<GetRankingPointConditionCountRequest.PostObject, GetRankingPointConditionCountRequest.ResponceObject>
{
    [System.Serializable]

    public class PostObject
    {

    }
    public override bool IsAuthorize => true;
    [System.Serializable]

    public class ResponceObject
    {
        public int count;
    }
    public override ResponceObject DeserializeDataToResponseObject
    {
        get
        {
            var responceObject = new ResponceObject();
            // Data must be a plain JSON integer: a body of 7 gives count 7. An object such as
            // {"count":7} does not parse as an int here, unlike the Amount read in
            // GetSpecialItemCountRequest.
            responceObject.count = JsonConvert.DeserializeObject<int>(Data);
            return responceObject;
        }

    }
}
