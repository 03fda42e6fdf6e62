using System;

namespace jp.co.galvivio.Application.RoomManagement
{
    /// <summary>
    /// Payload naming a session (the game room's LIKE_PLAYER).
    /// </summary>
    [Serializable]
    public class ab<T>
    {
        public T sessionId;

        public ab(T sessionId)
        {
            this.sessionId = sessionId;
        }
    }
}
