/*
 * Fetches ranking-point conditions by player. The body is parsed as an array of
 * PlayerRankingPointCondition, each linking a userId to a rankingPointConditionId with an integer
 * status.
 */
using System;
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;



#region GET PLAYER RANKING POINT CONDITIONS
[Path("api/ranking-point/condition-by-player")]
public class GetPlayerRankingPointConditionRequest : Networking.RequestBase<GetPlayerRankingPointConditionRequest.PostObject, GetPlayerRankingPointConditionRequest.ResponceObject>
{

    public override bool IsAuthorize => true;

    public override ResponceObject DeserializeDataToResponseObject =>
        new ResponceObject()
            {ranks = JsonConvert.DeserializeObject<PlayerRankingPointCondition[]>(Data)};

    [Serializable]
    public class PostObject
    {
    }

    [Serializable]
    public class ResponceObject
    {
        public PlayerRankingPointCondition[] ranks;
    }
} 
#endregion

[Serializable]
public class PlayerRankingPointCondition
{
    public int id;  
    public int rankingPointConditionId;
    public int userId;
    /// <summary>
    /// status is a raw integer, and no mapping of its values appears here.
    /// </summary>
    public int status;
}
