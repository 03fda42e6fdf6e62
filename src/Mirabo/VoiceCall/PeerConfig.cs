using System;
using System.Collections.Generic;

namespace Mirabo.VoiceCall
{
    /// <summary>
    /// What a peer handler is made with: the name of the rider whose voice it carries, and the ICE
    /// servers.
    /// </summary>
    [Serializable]
    public class PeerConfig
    {
        public string username;
        public List<IceServerConfig> iceServers = new List<IceServerConfig>();
    }
}
