/*
 * Defines the authorized request for api/ranking-point/count, whose body is a bare JSON integer
 * copied into rankingPointCount.
 */
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;

[Path("api/ranking-point/count")]
public class GetRankingPointCountRequest : RequestBase<GetRankingPointCountRequest.PostObject, GetRankingPointCountRequest.ResponceObject>
{
    [System.Serializable]

    public class PostObject
    {

    }
    public override bool IsAuthorize => true;
    [System.Serializable]

    public class ResponceObject
    {
        public int rankingPointCount;
    }
    public override ResponceObject DeserializeDataToResponseObject
    {
        get
        {
            var responceObject = new ResponceObject();
            // A body of 12 gives rankingPointCount 12. A body that is not a number, such as an
            // object, makes DeserializeObject throw when this property is read.
            responceObject.rankingPointCount = JsonConvert.DeserializeObject<int>(Data);
            return responceObject;
        }

    }

}
