/*
 * The constructor does all the setup: it builds the connection with one send-only audio track,
 * subscribes to the signaler, registers with VoiceCallSupportWebGL so that MuteSelf reaches it,
 * and sets the local offer. Publishing happens later, in OnIceGatheringStateChange, which sends
 * the offer followed by the current microphone state. The answers and candidates that come back
 * through the signaler then complete the connection. Dispose undoes the registration and the
 * subscriptions, and releases the track and the connection.
 */
using Mirabo.VoiceCall.WebGL;
using Unity.WebRTC;
using UnityEngine;

namespace Mirabo.VoiceCall
{
    /// <summary>
    /// Publishes this rider's voice with Unity.WebRTC: one audio track, sent only. The offer goes
    /// out once ICE gathering is complete, so it carries this side's candidates: the room keeps it
    /// and hands it to every subscriber, and their answers and candidates come back here. Muting
    /// disables the track and tells the room, so the others see it.
    /// </summary>
    public class UnityWebRTCUpPeerHandler : UpPeerHandler, IMute
    {
        internal RTCPeerConnection _peerConnection;
        private readonly AudioStreamTrack _track;
        /// <summary>
        /// The source of truth for muting; the track's Enabled flag always holds its inverse.
        /// </summary>
        private bool _isMute;
        /// <summary>
        /// Set once, when the offer has gone out. Before that, a mute change only affects the track
        /// and is reported at publish time.
        /// </summary>
        private bool _published;
        private bool _disposed;

        public UnityWebRTCUpPeerHandler(string peerId, ISignaler signaler, PeerConfig config)
            : base(peerId, signaler, config)
        {
            _peerConnection = UnityWebRTCPeer.CreateConnection(Config);
            _peerConnection.OnIceGatheringStateChange = OnIceGatheringStateChange;
            _peerConnection.OnConnectionStateChange = state => Debug.Log($"Voice publisher {PeerId}: {state}");
            _track = new AudioStreamTrack();
            _peerConnection.AddTransceiver(_track, new RTCRtpTransceiverInit { direction = RTCRtpTransceiverDirection.SendOnly });

            Signaler.OnRemoteSdp += OnAnswer;
            Signaler.OnRemoteIce += OnRemoteIce;
            // Registering before the offer means a MuteSelf call during ICE gathering is kept in
            // _isMute and reported when publishing.
            VoiceCallSupportWebGL.Instance.Register(this);

            // On a failure, the constructor logs and returns. The handler stays registered and
            // subscribed until Dispose.
            var offer = _peerConnection.CreateOffer();
            if (offer.IsError)
            {
                Debug.LogError($"Voice publisher {PeerId}: create offer failed: {offer.Error.message}");
                return;
            }

            var desc = offer.Desc;
            // Setting the local offer starts ICE gathering; when gathering completes, publishing
            // begins.
            var set = _peerConnection.SetLocalDescription(ref desc);
            if (set.IsError)
            {
                Debug.LogError($"Voice publisher {PeerId}: set local offer failed: {set.Error.message}");
            }
        }

        public override bool IsConnected => UnityWebRTCPeer.IsConnected(_peerConnection);

        public bool IsMute
        {
            get { return _isMute; }
            set
            {
                // An unchanged value returns early, so repeated MuteSelf calls send no duplicate
                // state.
                if (_isMute == value)
                {
                    return;
                }

                _isMute = value;
                _track.Enabled = !value;
                Debug.Log($"Voice publisher {PeerId}: {(value ? "muted" : "unmuted")}");
                // Example: a mute during gathering sets _isMute to true and disables the track,
                // but sends nothing; publishing later reports micOn as false.
                if (_published)
                {
                    Signaler.SendMicState(Username, !value);
                }
            }
        }

        private void OnIceGatheringStateChange(RTCIceGatheringState state)
        {
            // Only the Complete state counts, and _published limits publishing to one time.
            if (state != RTCIceGatheringState.Complete || _published || _disposed)
            {
                return;
            }

            _published = true;
            Debug.Log($"Voice publisher {PeerId}: publishing");
            // By now the local description includes the gathered candidates, so subscribers can
            // reach this side from the offer alone.
            Signaler.SendSdp(new SdpData { type = "offer", sdp = _peerConnection.LocalDescription.sdp });
            // Sent right after the offer, so subscribers can mute playback at once if the
            // microphone is off.
            Signaler.SendMicState(Username, !_isMute);
        }

        private void OnAnswer(SdpData sdp)
        {
            if (_disposed || sdp == null)
            {
                return;
            }

            // The room gives the one published offer to every subscriber: the first answer completes
            // the exchange, and the later ones find it done.
            if (_peerConnection.SignalingState != RTCSignalingState.HaveLocalOffer)
            {
                Debug.Log($"Voice publisher {PeerId}: another subscriber answered");
                return;
            }

            // The type is fixed to Answer; the type field of SdpData is not read.
            var desc = new RTCSessionDescription { type = RTCSdpType.Answer, sdp = sdp.sdp };
            var set = _peerConnection.SetRemoteDescription(ref desc);
            if (set.IsError)
            {
                Debug.LogError($"Voice publisher {PeerId}: set remote answer failed: {set.Error.message}");
            }
        }

        private void OnRemoteIce(IceData ice)
        {
            if (_disposed || ice == null)
            {
                return;
            }

            // A candidate the connection rejects is logged and skipped; candidates already added
            // are kept.
            if (!_peerConnection.AddIceCandidate(UnityWebRTCPeer.ToCandidate(ice)))
            {
                Debug.LogWarning($"Voice publisher {PeerId}: candidate not added");
            }
        }

        /// <summary>
        /// A second call returns at once. Unregistering comes first, so MuteSelf no longer reaches
        /// a track that is being disposed.
        /// </summary>
        public override void Dispose()
        {
            if (_disposed)
            {
                return;
            }

            _disposed = true;
            VoiceCallSupportWebGL.Instance.Unregister(this);
            Signaler.OnRemoteSdp -= OnAnswer;
            Signaler.OnRemoteIce -= OnRemoteIce;
            Signaler.Dispose();
            _track.Dispose();
            _peerConnection.Dispose();
        }
    }
}
