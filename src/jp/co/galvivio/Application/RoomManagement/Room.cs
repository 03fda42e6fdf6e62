namespace jp.co.galvivio.Application.RoomManagement
{
    /// <summary>
    /// The rooms RoomManager connects to.
    /// </summary>
    public enum Room
    {
        GAME_ROOM,
        WORLD_ROOM,
        LIVE_ROOM,
        VOICE_ROOM,
        LOBBY_ROOM,
    }
}
