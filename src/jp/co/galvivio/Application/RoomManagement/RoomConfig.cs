namespace jp.co.galvivio.Application.RoomManagement
{
    /// <summary>
    /// Room server settings and the names the game room's messages and entities use.
    /// </summary>
    public static class RoomConfig
    {
        public static class Room
        {
            /// <summary>
            /// Settings: the room servers are on this machine.
            /// </summary>
            public static string mainRoomDomain = "ws://127.0.0.1:2567";
            public static string voiceRoomDomain = "ws://127.0.0.1:2567";
        }

        /// <summary>
        /// Message types sent to the game room; the names are sent as they are.
        /// </summary>
        public enum SyncMessage
        {
            READY,
            START,
            FINISH,
            CREATE_ENTITY,
            UPDATE_ENTITY,
            UPDATE_POSITION,
        }

        public enum SyncEntity
        {
            SYNC_OBJECT,
        }

        public enum EntityAttribute
        {
            AVATAR,
            BICYCLE,
            HELMET,
            BICYCLECOLOR,
            GENDER,
        }

        public enum SyncDataType
        {
            STRING,
        }

        /// <summary>
        /// Values of RoomManager.mode (0 home, 1 free ride, 2 event, 3 race, 4 training, 5 VR, 6 share ride).
        /// </summary>
        public static class ModeRace
        {
            public const int EventRaceS = 2;
            public const int EventRaceM = 3;
            public const int Training = 4;
            public const int LiveStreamS = 5;
            public const int LiveStreamM = 5;
            public const int ShareRideM = 6;
        }
    }
}
