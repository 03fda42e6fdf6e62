using System;

namespace jp.co.galvivio.Application.RoomManagement
{
    /// <summary>
    /// Payload with one content value (the chat's "sendChat").
    /// </summary>
    [Serializable]
    public class aa<T>
    {
        public T content;

        public aa(T content)
        {
            this.content = content;
        }
    }
}
