using System;

namespace Mirabo.VoiceCall
{
    /// <summary>
    /// The publishing side of a call: sends this rider's voice to the room. PeerId is this rider's
    /// session id in the voice room.
    /// </summary>
    public abstract class UpPeerHandler : IDisposable
    {
        protected UpPeerHandler(string peerId, ISignaler signaler, PeerConfig config)
        {
            PeerId = peerId;
            Signaler = signaler;
            Config = config ?? new PeerConfig();
        }

        public string PeerId { get; }

        public string Username => Config.username;

        protected ISignaler Signaler { get; }

        protected PeerConfig Config { get; }

        /// <summary>True once a subscriber's answer has come back and the connection is up.</summary>
        public abstract bool IsConnected { get; }

        public abstract void Dispose();
    }
}
