using System;

namespace Mirabo.VoiceCall
{
    /// <summary>
    /// The subscribing side of a call: receives one publisher's voice. PeerId is the publisher's
    /// session id in the voice room.
    /// </summary>
    public abstract class DownPeerHandler : IDisposable
    {
        protected DownPeerHandler(string peerId, ISignaler signaler, PeerConfig config)
        {
            PeerId = peerId;
            Signaler = signaler;
            Config = config ?? new PeerConfig();
        }

        public string PeerId { get; }

        /// <summary>The publisher's name.</summary>
        public string Username => Config.username;

        protected ISignaler Signaler { get; }

        protected PeerConfig Config { get; }

        public abstract bool IsConnected { get; }

        /// <summary>The publisher's microphone as the publisher last reported it.</summary>
        public bool RemoteMicOn { get; protected set; } = true;

        public abstract void Dispose();
    }
}
