namespace jp.co.galvivio.Application.RoomManagement
{
    public partial class RoomManager
    {
        /// <summary>
        /// The global RoomMode values, also reachable as RoomManager.RoomMode.
        /// </summary>
        public sealed class RoomMode : global::RoomMode
        {
        }
    }
}
