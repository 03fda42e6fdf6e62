namespace jp.co.galvivio.Application.RoomManagement
{
    /// <summary>
    /// Errors RoomManager reports through OnServerError.
    /// </summary>
    public enum GameServerErrorCode
    {
        /// <summary>The local state classes do not match the server's ("Local schema" join errors).</summary>
        Schema,
    }
}
