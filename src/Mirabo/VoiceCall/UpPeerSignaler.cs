using System;

namespace Mirabo.VoiceCall
{
    /// <summary>
    /// The signalling of this rider's published voice: the offer goes out as the publication, the
    /// subscribers' answers and candidates come back, and the microphone state goes to everyone.
    /// </summary>
    public class UpPeerSignaler : ISignaler
    {
        private readonly ISignalingClientApi _api;

        public UpPeerSignaler(string publisherId, ISignalingClientApi api)
        {
            PeerId = publisherId;
            _api = api;
            _api.OnSdpAnswer += HandleSdpAnswer;
            _api.OnIceUpdate += HandleIceUpdate;
        }

        public string PeerId { get; }

        public event Action<SdpData> OnRemoteSdp;
        public event Action<IceData> OnRemoteIce;
        public event Action<bool> OnRemoteMicState;

        public void SendSdp(SdpData sdp)
        {
            _api.SendOffer(sdp);
        }

        public void SendIce(IceData ice)
        {
            _api.SendIceUpdate(PeerId, ice);
        }

        public void SendMicState(string username, bool micOn)
        {
            _api.UpdateCamMicStatus(PeerId, username, false, micOn);
        }

        private void HandleSdpAnswer(SdpData sdp)
        {
            OnRemoteSdp?.Invoke(sdp);
        }

        private void HandleIceUpdate(string publisherId, IceData ice)
        {
            if (publisherId == PeerId)
            {
                OnRemoteIce?.Invoke(ice);
            }
        }

        public void Dispose()
        {
            _api.OnSdpAnswer -= HandleSdpAnswer;
            _api.OnIceUpdate -= HandleIceUpdate;
        }
    }
}
