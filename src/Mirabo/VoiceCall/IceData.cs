using System;

namespace Mirabo.VoiceCall
{
    /// <summary>
    /// One ICE candidate as the room relays it.
    /// </summary>
    [Serializable]
    public class IceData
    {
        public string candidate;
        public string sdpMid;
        public int? sdpMLineIndex;
    }
}
