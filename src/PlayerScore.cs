/*
 * Holds one ranking entry with its score, player id and nested PlayerScoreInfo. RankId and
 * Position read a null rankId or position as 0 and write 0 back into the field.
 */
using System;

[Serializable]
public class PlayerScore
{
    public int id;
    public int? rankId;
        /// <summary>
        /// Unlike the views in PlayerRankLevel, these getters carry no JsonIgnore.
        /// </summary>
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
    public int score;
    public int playerId;
    public int? position;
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
    public PlayerScoreInfo player;
}
