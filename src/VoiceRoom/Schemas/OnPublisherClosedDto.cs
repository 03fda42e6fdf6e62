using System;

namespace VoiceRoom.Schemas
{
    /// <summary>
    /// WEBRTC_PUBLISHER_CLOSED: a publisher has left.
    /// </summary>
    [Serializable]
    public class OnPublisherClosedDto
    {
        public string publisherId;
    }
}
