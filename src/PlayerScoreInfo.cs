/*
 * Holds the nickname, icon id and icon URL of a ranked player inside PlayerScore.
 */
using System;

[Serializable]
public class PlayerScoreInfo
{
    public string nickname;
    public int iconId;
    public string iconUrl;
}
