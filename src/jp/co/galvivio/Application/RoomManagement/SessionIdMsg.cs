using System;

namespace jp.co.galvivio.Application.RoomManagement
{
    /// <summary>
    /// Payload naming a session (the game room's LIKE_PLAYER).
    /// </summary>
    [Serializable]
    public class SessionIdMsg<T>
    {
        public T sessionId;

        public SessionIdMsg(T sessionId)
        {
            this.sessionId = sessionId;
        }
    }
}
