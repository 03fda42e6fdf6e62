using System;
using Mirabo.VoiceCall;

namespace VoiceRoom.Schemas
{
    /// <summary>
    /// WEBRTC_SDP_OFFER: the offer of the publisher subscribed to.
    /// </summary>
    [Serializable]
    public class OnSdpOfferDto
    {
        public string publisherId;
        public SdpData sdp;
    }
}
