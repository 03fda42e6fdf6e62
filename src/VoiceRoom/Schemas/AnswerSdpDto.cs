using System;
using Mirabo.VoiceCall;

namespace VoiceRoom.Schemas
{
    /// <summary>
    /// WEBRTC_SDP_ANSWER, sent: the answer to the named publisher's offer.
    /// </summary>
    [Serializable]
    public class AnswerSdpDto
    {
        public string publisherId;
        public SdpData sdp;
    }
}
