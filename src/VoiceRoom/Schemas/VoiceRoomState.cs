using Colyseus.Schema;

namespace VoiceRoom.Schemas
{
    /// <summary>
    /// State of the voice-chat room: it has no synchronised fields; everything goes through messages.
    /// </summary>
    public class VoiceRoomState : Schema
    {
    }
}
