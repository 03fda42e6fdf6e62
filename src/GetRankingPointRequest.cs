/*
 * Defines the authorized request for api/ranking-point and reads the JSON array in Data into
 * RankingPoint records, each with an id, name, point and urlIcon.
 */
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;

[Path("api/ranking-point")]
public class GetRankingPointRequest : RequestBase<GetRankingPointRequest.PostObject, GetRankingPointRequest.ResponceObject>
{
    [System.Serializable]

    public class PostObject
    {

    }
    public override bool IsAuthorize => true;
    [System.Serializable]

    public class ResponceObject
    {
        public RankingPoint[] rankingPoints;
    }
    public override ResponceObject DeserializeDataToResponseObject
    {
        get
        {
            var responceObject = new ResponceObject();
            // A fresh array is parsed on every read of DeserializeDataToResponseObject, so two
            // reads never share the same objects.
            responceObject.rankingPoints = JsonConvert.DeserializeObject<RankingPoint[]>(Data);
            return responceObject;
        }
    }

}
