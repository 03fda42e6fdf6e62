using System;

namespace jp.co.galvivio.Application.RoomManagement
{
    /// <summary>
    /// Payload with one content value (the chat's "sendChat").
    /// </summary>
    [Serializable]
    public class ContentMsg<T>
    {
        public T content;

        public ContentMsg(T content)
        {
            this.content = content;
        }
    }
}
