/*
 * Defines the authorized request for api/ranks/players and parses its JSON array body into
 * PlayerScore entries, each holding a rank, score, position and a nested PlayerScoreInfo.
 */
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;

[Path("api/ranks/players")]
public class GetRankingScoreListRequest : RequestBase<GetRankingScoreListRequest.PostObject, GetRankingScoreListRequest.ResponceObject>
{
    [System.Serializable]

    public class PostObject
    {

    }
    public override bool IsAuthorize => true;
    [System.Serializable]

    public class ResponceObject
    {
        public PlayerScore[] players;
    }
    public override ResponceObject DeserializeDataToResponseObject
    {
        get
        {
            var responceObject = new ResponceObject();
            // A null rankId or position in an entry stays null here; PlayerScore's RankId and
            // Position getters turn it into 0 on first read.
            responceObject.players = JsonConvert.DeserializeObject<PlayerScore[]>(Data);
            return responceObject;
        }
    }

}
