using System;
using Mirabo.VoiceCall;

namespace VoiceRoom.Schemas
{
    /// <summary>
    /// WEBRTC_ICE_UPDATE, sent: a candidate for the connection of the named publisher's voice.
    /// </summary>
    [Serializable]
    public class UpdateIceDto
    {
        public string publisherId;
        public IceData ice;
    }
}
