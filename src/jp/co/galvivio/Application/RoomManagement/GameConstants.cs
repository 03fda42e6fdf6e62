namespace jp.co.galvivio.Application.RoomManagement
{
    public static class GameConstants
    {
        /// <summary>
        /// Values of RoomManager.mode (0 home, 1 free ride, 2 event, 3 race, 4 training, 5 VR, 6 share ride).
        /// Relay, Mona and Group are the rides whose start the server counts down; the two DRIVE_WITH_MULTIPLAY
        /// modes are the multiplayer rides with challenges.
        /// </summary>
        public static class GameMode
        {
            public const int DRIVE_WITH_MULTIPLAY_OBA = 2;
            public const int DRIVE_WITH_MULTIPLAY = 3;
            public const int Relay = 3;
            public const int Mona = 4;
            public const int Group = 6;
        }
    }
}
