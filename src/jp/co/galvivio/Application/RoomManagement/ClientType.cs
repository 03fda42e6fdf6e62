namespace jp.co.galvivio.Application.RoomManagement
{
    /// <summary>
    /// Values of RuntimeData.user.type: a rider, or a spectator (who joins a room with clientType SPECTATOR).
    /// </summary>
    public static class ClientType
    {
        public const int PLAYER = 0;
        public const int SPECTATOR = 1;
    }
}
