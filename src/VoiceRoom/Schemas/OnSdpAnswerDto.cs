using System;
using Mirabo.VoiceCall;

namespace VoiceRoom.Schemas
{
    /// <summary>
    /// WEBRTC_SDP_ANSWER, received: a subscriber's answer to this rider's published offer.
    /// </summary>
    [Serializable]
    public class OnSdpAnswerDto
    {
        public string publisherId;
        public SdpData sdp;
    }
}
