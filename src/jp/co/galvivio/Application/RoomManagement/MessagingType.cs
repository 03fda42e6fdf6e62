namespace jp.co.galvivio.Application.RoomManagement
{
    /// <summary>
    /// Values of MessageData.type.
    /// </summary>
    public static class MessagingType
    {
        public const string PLAYER_OVERTAKE = "PLAYER_OVERTAKE";
    }
}
