/*
 * Holds a player's rank id, position, score and total from JSON. JsonIgnore views turn a null
 * rankId or position into 0 and store it back.
 */
using System;
using Newtonsoft.Json;
[Serializable]
public class PlayerRankLevel
{
    public int id;
    public int? rankId;
    [JsonIgnore]
    public int RankId
    {
        get
        {
            if (rankId == null)
            {
                rankId = 0;
            }
            return rankId.Value;
        }
    }
    public int total;
    /// <summary>
    /// A null position is read as 0 through Position, the same value an actual position of 0 gives.
    /// </summary>
    public int? position;
    [JsonIgnore]
    public int Position
    {
        get
        {
            if (position == null)
            {
                position = 0;
            }
            return position.Value;
        }
    }
    public int score;
    public int playerId;


}
