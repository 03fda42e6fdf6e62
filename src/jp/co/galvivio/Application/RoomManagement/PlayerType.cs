namespace jp.co.galvivio.Application.RoomManagement
{
    /// <summary>
    /// Kinds of rider in the game room; Player.type holds the name in lower case (see ToPlayerString).
    /// </summary>
    public enum PlayerType
    {
        PLAYER,
        NPC,
        GHOST,
    }
}
