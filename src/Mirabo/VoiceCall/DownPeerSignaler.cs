using System;

namespace Mirabo.VoiceCall
{
    /// <summary>
    /// The signalling of one subscription: the publisher's offer, candidates and microphone state
    /// come in; the answer and this side's candidates go back to the publisher.
    /// </summary>
    public class DownPeerSignaler : ISignaler
    {
        private readonly ISignalingClientApi _api;

        public DownPeerSignaler(string publisherId, ISignalingClientApi api)
        {
            PeerId = publisherId;
            _api = api;
            _api.OnSdpOffer += HandleSdpOffer;
            _api.OnIceUpdate += HandleIceUpdate;
            _api.OnStateCamMic += HandleStateCamMic;
        }

        public string PeerId { get; }

        public event Action<SdpData> OnRemoteSdp;
        public event Action<IceData> OnRemoteIce;
        public event Action<bool> OnRemoteMicState;

        public void SendSdp(SdpData sdp)
        {
            _api.SendAnswer(PeerId, sdp);
        }

        public void SendIce(IceData ice)
        {
            _api.SendIceUpdate(PeerId, ice);
        }

        /// <summary>A subscriber sends no voice, so it has no microphone state to report.</summary>
        public void SendMicState(string username, bool micOn)
        {
        }

        private void HandleSdpOffer(string publisherId, SdpData sdp)
        {
            if (publisherId == PeerId)
            {
                OnRemoteSdp?.Invoke(sdp);
            }
        }

        private void HandleIceUpdate(string publisherId, IceData ice)
        {
            if (publisherId == PeerId)
            {
                OnRemoteIce?.Invoke(ice);
            }
        }

        private void HandleStateCamMic(string publisherId, bool camera, bool micro)
        {
            if (publisherId == PeerId)
            {
                OnRemoteMicState?.Invoke(micro);
            }
        }

        public void Dispose()
        {
            _api.OnSdpOffer -= HandleSdpOffer;
            _api.OnIceUpdate -= HandleIceUpdate;
            _api.OnStateCamMic -= HandleStateCamMic;
        }
    }
}
