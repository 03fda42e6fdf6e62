using System;
using Mirabo.VoiceCall;

namespace VoiceRoom.Schemas
{
    /// <summary>
    /// WEBRTC_PUBLISH: this rider's offer, published to the room.
    /// </summary>
    [Serializable]
    public class PublishDto
    {
        public SdpData sdp;
    }
}
