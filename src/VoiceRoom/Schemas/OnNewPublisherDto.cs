using System;

namespace VoiceRoom.Schemas
{
    /// <summary>
    /// WEBRTC_NEW_PUBLISHER: a rider in the room publishes a voice.
    /// </summary>
    [Serializable]
    public class OnNewPublisherDto
    {
        public string publisherId;
        public string username;
    }
}
