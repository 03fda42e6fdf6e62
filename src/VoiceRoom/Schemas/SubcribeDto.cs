using System;

namespace VoiceRoom.Schemas
{
    /// <summary>
    /// WEBRTC_SUBSCRIBE: asks for the named publisher's offer.
    /// </summary>
    [Serializable]
    public class SubcribeDto
    {
        public string publisherId;
    }
}
