/*
 * Defines the authorized request for api/ranks/players/ and parses its JSON body, held in Data, as
 * one PlayerRankLevel record.
 */
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;

/// <summary>
/// The path matches GetRankingScoreListRequest apart from the trailing slash, but this request
/// reads a single object where that one reads an array.
/// </summary>
[Path("api/ranks/players/")]
public class GetPlayerRankLevelRequest : RequestBase<GetPlayerRankLevelRequest.PostObject, GetPlayerRankLevelRequest.ResponceObject>
{
    [System.Serializable]

    public class PostObject
    {

    }
    public override bool IsAuthorize => true;
    [System.Serializable]

    public class ResponceObject
    {
        public PlayerRankLevel playerRankLevel;
    }
    public override ResponceObject DeserializeDataToResponseObject
    {
        get
        {
            var responceObject = new ResponceObject();
            responceObject.playerRankLevel = JsonConvert.DeserializeObject<PlayerRankLevel>(Data);
            return responceObject;
        }
    }

}
