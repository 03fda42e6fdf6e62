/*
 * Everything after construction is driven by events: the signaler delivers the publisher's offer,
 * candidates and microphone state, while the connection's own callbacks send local candidates back
 * and start playback when a track arrives. The handler owns a GameObject created for it, and
 * Dispose must be called to unsubscribe, dispose the signaler and the connection, and destroy that
 * object. Offers, candidates and tracks that arrive after Dispose are ignored.
 */
using Unity.WebRTC;
using UnityEngine;
using UnityEngine.Audio;

namespace Mirabo.VoiceCall
{
    /// <summary>
    /// Receives one publisher's voice with Unity.WebRTC: answers the publisher's offer, sends its
    /// candidates back, and plays the received track through an AudioSource of its own, which is
    /// muted while the publisher's microphone is off.
    /// </summary>
    public class UnityWebRTCDownPeerHandler : DownPeerHandler
    {
        /// <summary>
        /// Built in the constructor from Config's ICE servers and disposed once, in Dispose.
        /// </summary>
        internal RTCPeerConnection _peerConnection;
        /// <summary>
        /// Exists only to carry the AudioSource; Dispose destroys it.
        /// </summary>
        private readonly GameObject _voiceObject;
        private readonly AudioSource _audioSource;
        /// <summary>
        /// Set by Dispose; the callbacks check it so late events do not touch the disposed
        /// connection or source.
        /// </summary>
        private bool _disposed;

        public UnityWebRTCDownPeerHandler(string peerId, ISignaler signaler, PeerConfig config)
            : base(peerId, signaler, config)
        {
            _voiceObject = new GameObject("Voice " + peerId);
            _audioSource = _voiceObject.AddComponent<AudioSource>();
            // The source stays silent until OnTrack has given it a track.
            _audioSource.playOnAwake = false;

            // Config is never null here, because the base constructor substitutes an empty
            // PeerConfig.
            _peerConnection = UnityWebRTCPeer.CreateConnection(Config);
            // Each local candidate is sent to the publisher as soon as it is gathered, separately
            // from the answer.
            _peerConnection.OnIceCandidate = candidate => Signaler.SendIce(UnityWebRTCPeer.ToIceData(candidate));
            _peerConnection.OnTrack = OnTrack;
            _peerConnection.OnConnectionStateChange = state => Debug.Log($"Voice of {Username} ({PeerId}): {state}");

            // The connection's callbacks are wired before the subscriptions, so an offer that
            // comes through the signaler finds them ready.
            Signaler.OnRemoteSdp += OnOffer;
            Signaler.OnRemoteIce += OnRemoteIce;
            Signaler.OnRemoteMicState += OnRemoteMicState;
        }

        /// <summary>
        /// True only in the Connected state; false while connecting, after failure, or for a null
        /// connection.
        /// </summary>
        public override bool IsConnected => UnityWebRTCPeer.IsConnected(_peerConnection);

        public void SetAudioMixerGroup(AudioMixerGroup group)
        {
            _audioSource.outputAudioMixerGroup = group;
        }

        /// <summary>
        /// The steps must run in order: set the remote offer, create an answer against it, set that
        /// answer as local, then send it. Any failure logs and stops, so no answer goes out from a
        /// half-finished exchange.
        /// </summary>
        private void OnOffer(SdpData sdp)
        {
            if (_disposed || sdp == null)
            {
                return;
            }

            // The type is fixed to Offer; the type field of SdpData is not read.
            var offer = new RTCSessionDescription { type = RTCSdpType.Offer, sdp = sdp.sdp };
            var setRemote = _peerConnection.SetRemoteDescription(ref offer);
            if (setRemote.IsError)
            {
                Debug.LogError($"Voice of {PeerId}: set remote offer failed: {setRemote.Error.message}");
                return;
            }

            var answer = _peerConnection.CreateAnswer();
            if (answer.IsError)
            {
                Debug.LogError($"Voice of {PeerId}: create answer failed: {answer.Error.message}");
                return;
            }

            var desc = answer.Desc;
            var setLocal = _peerConnection.SetLocalDescription(ref desc);
            if (setLocal.IsError)
            {
                Debug.LogError($"Voice of {PeerId}: set local answer failed: {setLocal.Error.message}");
                return;
            }

            // The candidates follow one by one through OnIceCandidate.
            Signaler.SendSdp(new SdpData { type = "answer", sdp = desc.sdp });
        }

        /// <summary>
        /// Candidates from the publisher are converted field by field; null ones and those arriving
        /// after Dispose are dropped.
        /// </summary>
        private void OnRemoteIce(IceData ice)
        {
            if (!_disposed && ice != null)
            {
                _peerConnection.AddIceCandidate(UnityWebRTCPeer.ToCandidate(ice));
            }
        }

        /// <summary>
        /// Only audio tracks are played; any other kind of track is ignored.
        /// </summary>
        private void OnTrack(RTCTrackEvent e)
        {
            var track = e.Track as AudioStreamTrack;
            if (track == null || _disposed)
            {
                return;
            }

            _audioSource.SetTrack(track);
            _audioSource.loop = true;
            _audioSource.Play();
        }

        /// <summary>
        /// Muting the source keeps the track attached, so when the microphone comes back on,
        /// playback resumes without a new track.
        /// </summary>
        private void OnRemoteMicState(bool micOn)
        {
            RemoteMicOn = micOn;
            _audioSource.mute = !micOn;
            Debug.Log($"Voice of {Username} ({PeerId}): microphone {(micOn ? "on" : "off")}");
        }

        /// <summary>
        /// A second call returns at once. Handlers are unsubscribed before the signaler is
        /// disposed, so none of them runs during teardown.
        /// </summary>
        public override void Dispose()
        {
            if (_disposed)
            {
                return;
            }

            _disposed = true;
            Signaler.OnRemoteSdp -= OnOffer;
            Signaler.OnRemoteIce -= OnRemoteIce;
            Signaler.OnRemoteMicState -= OnRemoteMicState;
            Signaler.Dispose();
            _peerConnection.Dispose();
            // Unity's null check also treats an already destroyed object as null.
            if (_voiceObject != null)
            {
                Object.Destroy(_voiceObject);
            }
        }
    }
}
