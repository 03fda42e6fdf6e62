using System;

namespace Mirabo.VoiceCall
{
    /// <summary>
    /// A STUN or TURN server the peers may use to reach each other.
    /// </summary>
    [Serializable]
    public class IceServerConfig
    {
        public string[] urls;
        public string username;
        public string credential;
    }
}
