using System;
using Mirabo.VoiceCall;

namespace VoiceRoom.Schemas
{
    /// <summary>
    /// WEBRTC_ICE_UPDATE, received: a candidate for the connection of the named publisher's voice.
    /// </summary>
    [Serializable]
    public class OnIceUpdateDto
    {
        public string publisherId;
        public IceData ice;
    }
}
