/*
 * Defines the authorized request for api/ranking-point/condition and reads its JSON array body
 * into RankingPointConditionModel entries stored in ResponceObject.ranks.
 */
using Networking;

using Networking.Attributes;
using Newtonsoft.Json;

[Path("api/ranking-point/condition")]
public class GetRankingPointConditionRequest : RequestBase<GetRankingPointConditionRequest.PostObject, GetRankingPointConditionRequest.ResponceObject>
{
    [System.Serializable]

    public class PostObject
    {

    }
    public override bool IsAuthorize => true;
    [System.Serializable]

    public class ResponceObject
    {
        public RankingPointConditionModel[] ranks;
    }
    public override ResponceObject DeserializeDataToResponseObject
    {
        get
        {
            var responceObject = new ResponceObject();
            // The body must be a JSON array. An empty array [] gives a zero-length ranks, while a
            // JSON null body leaves ranks null.
            responceObject.ranks = JsonConvert.DeserializeObject<RankingPointConditionModel[]>(Data);
            return responceObject;
        }
    }

}
