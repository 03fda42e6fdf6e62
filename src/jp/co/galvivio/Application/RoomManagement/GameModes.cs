namespace jp.co.galvivio.Application.RoomManagement
{
    /// <summary>
    /// Values of RoomManager.mode (0 home, 1 free ride, 2 event, 3 race, 4 training, 5 VR, 6 share ride).
    /// </summary>
    public static class GameModes
    {
        public const int MODE_OTHER_USER_TRAINING = 1;
        public const int MODE_CLASSIC = 3;
        public const int MODE_PRACTICE = 4;
        public const int MODE_CHALLENGE_TRAINING = 4;
        public const int MODE_GROUP_RIDE = 6;
        public const int MODE_SHARE_RIDE = 6;
    }
}
