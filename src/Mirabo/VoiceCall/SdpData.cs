using System;

namespace Mirabo.VoiceCall
{
    /// <summary>
    /// A session description as the room relays it: its type ("offer" or "answer") and the SDP text.
    /// </summary>
    [Serializable]
    public class SdpData
    {
        public string type;
        public string sdp;
    }
}
