namespace jp.co.galvivio.Application.RoomManagement
{
    /// <summary>
    /// Values of RoomManager.mode: SOLO is the training ride (4), RECORD the share ride (6).
    /// </summary>
    public static class Constants
    {
        public const int SOLO = 4;
        public const int RECORD = 6;
    }
}
