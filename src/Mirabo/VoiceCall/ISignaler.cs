using System;

namespace Mirabo.VoiceCall
{
    /// <summary>
    /// The signalling of one peer connection: the descriptions, candidates and microphone state
    /// exchanged about one publisher's voice. Dispose stops listening.
    /// </summary>
    public interface ISignaler : IDisposable
    {
        /// <summary>The publisher whose voice this connection carries.</summary>
        string PeerId { get; }

        /// <summary>The other side's description: an answer for a publisher, the offer for a subscriber.</summary>
        event Action<SdpData> OnRemoteSdp;

        event Action<IceData> OnRemoteIce;

        /// <summary>The publisher's microphone was switched on (true) or off.</summary>
        event Action<bool> OnRemoteMicState;

        void SendSdp(SdpData sdp);

        void SendIce(IceData ice);

        void SendMicState(string username, bool micOn);
    }
}
