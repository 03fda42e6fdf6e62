using System;

namespace jp.co.galvivio.Application.RoomManagement
{
    /// <summary>
    /// Payload of the game room's FINISH: the server takes the rider's result from its own state.
    /// </summary>
    [Serializable]
    public class EventFinishMatchingMsg
    {
    }
}
