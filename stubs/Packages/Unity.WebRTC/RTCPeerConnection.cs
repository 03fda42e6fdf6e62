// Stand-in for Unity.WebRTC: RTCPeerConnection, a peer connection that carries no sound. It keeps the signalling
// state of the offer/answer exchange, writes and reads a small SDP (one section per transceiver with its direction,
// ICE credentials and candidates), gathers one loopback host candidate after the first local description, takes
// remote candidates from the remote SDP or AddIceCandidate, and reports itself connected once the exchange is done
// and both sides have candidates. Its events come on the main thread between frames, as the real one's do.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine.Host;

namespace Unity.WebRTC
{
    public delegate void DelegateOnIceCandidate(RTCIceCandidate candidate);
    public delegate void DelegateOnConnectionStateChange(RTCPeerConnectionState state);
    public delegate void DelegateOnIceGatheringStateChange(RTCIceGatheringState state);
    public delegate void DelegateOnTrack(RTCTrackEvent e);

    public class RTCPeerConnection : IDisposable
    {
        static readonly Random random = new Random();

        readonly List<RTCRtpTransceiver> transceivers = new List<RTCRtpTransceiver>();
        readonly List<string> localCandidates = new List<string>();
        readonly List<string> remoteCandidates = new List<string>();
        readonly string sessionId = Next(1000000000, int.MaxValue).ToString();
        readonly string iceUfrag = Token(4);
        readonly string icePwd = Token(22);
        int version = 1;
        bool disposed;

        public DelegateOnIceCandidate OnIceCandidate { get; set; }
        public DelegateOnConnectionStateChange OnConnectionStateChange { get; set; }
        public DelegateOnIceGatheringStateChange OnIceGatheringStateChange { get; set; }
        public DelegateOnTrack OnTrack { get; set; }

        public RTCSignalingState SignalingState { get; private set; } = RTCSignalingState.Stable;
        public RTCPeerConnectionState ConnectionState { get; private set; } = RTCPeerConnectionState.New;
        public RTCIceGatheringState GatheringState { get; private set; } = RTCIceGatheringState.New;
        public RTCSessionDescription LocalDescription { get; private set; }
        public RTCSessionDescription RemoteDescription { get; private set; }

        /// <summary>The ICE servers are kept; the stand-in reaches no server, it gathers host candidates only.</summary>
        public RTCPeerConnection(ref RTCConfiguration configuration) { }

        public RTCRtpTransceiver AddTransceiver(MediaStreamTrack track, RTCRtpTransceiverInit init = null)
        {
            // The mid is the transceiver's index from the moment it is added, whereas in WebRTC a
            // transceiver has no mid until a description that includes it has been set.
            var transceiver = new RTCRtpTransceiver(track.Kind, init?.direction ?? RTCRtpTransceiverDirection.SendRecv, transceivers.Count.ToString()) { SenderTrack = track };
            transceivers.Add(transceiver);
            return transceiver;
        }

        public RTCSessionDescriptionAsyncOperation CreateOffer()
        {
            if (SignalingState != RTCSignalingState.Stable && SignalingState != RTCSignalingState.HaveLocalOffer)
                return RTCSessionDescriptionAsyncOperation.Failed("Called in wrong state: " + SignalingState);
            return RTCSessionDescriptionAsyncOperation.Done(new RTCSessionDescription { type = RTCSdpType.Offer, sdp = WriteSdp(true) });
        }

        public RTCSessionDescriptionAsyncOperation CreateAnswer()
        {
            if (SignalingState != RTCSignalingState.HaveRemoteOffer)
                return RTCSessionDescriptionAsyncOperation.Failed("Called in wrong state: " + SignalingState);
            return RTCSessionDescriptionAsyncOperation.Done(new RTCSessionDescription { type = RTCSdpType.Answer, sdp = WriteSdp(false) });
        }

        public RTCSetSessionDescriptionAsyncOperation SetLocalDescription(ref RTCSessionDescription description)
        {
            var desc = description;
            var error = Check("local", desc, RTCSignalingState.HaveLocalOffer, RTCSignalingState.HaveRemoteOffer);
            if (error != null) return RTCSetSessionDescriptionAsyncOperation.Failed(error);
            LocalDescription = desc;
            SignalingState = desc.type == RTCSdpType.Offer ? RTCSignalingState.HaveLocalOffer : RTCSignalingState.Stable;
            Gather();
            CheckConnection();
            return RTCSetSessionDescriptionAsyncOperation.Done();
        }

        public RTCSetSessionDescriptionAsyncOperation SetRemoteDescription(ref RTCSessionDescription description)
        {
            var desc = description;
            var error = Check("remote", desc, RTCSignalingState.HaveRemoteOffer, RTCSignalingState.HaveLocalOffer);
            if (error != null) return RTCSetSessionDescriptionAsyncOperation.Failed(error);
            RemoteDescription = desc;
            SignalingState = desc.type == RTCSdpType.Offer ? RTCSignalingState.HaveRemoteOffer : RTCSignalingState.Stable;
            ReadSdp(desc.sdp, desc.type == RTCSdpType.Offer);
            CheckConnection();
            return RTCSetSessionDescriptionAsyncOperation.Done();
        }

        /// <summary>An offer may be set while stable (or again in its own have-offer state); an answer only after the other side's offer.</summary>
        string Check(string side, RTCSessionDescription desc, RTCSignalingState ownOffer, RTCSignalingState otherOffer)
        {
            if (desc.type != RTCSdpType.Offer && desc.type != RTCSdpType.Answer) return "Unsupported sdp type: " + desc.type;
            if (desc.sdp == null || !desc.sdp.StartsWith("v=0")) return $"Failed to set {side} sdp: failed to parse SessionDescription";
            var ok = desc.type == RTCSdpType.Offer
                ? SignalingState == RTCSignalingState.Stable || SignalingState == ownOffer
                : SignalingState == otherOffer;
            return ok ? null : $"Failed to set {side} {(desc.type == RTCSdpType.Offer ? "offer" : "answer")} sdp: Called in wrong state: {SignalingState}";
        }

        public bool AddIceCandidate(RTCIceCandidate candidate)
        {
            if (candidate == null || RemoteDescription.sdp == null || SignalingState == RTCSignalingState.Closed) return false;
            if (candidate.Candidate.Length == 0) return true; // the end of the other side's candidates
            if (!remoteCandidates.Contains(candidate.Candidate)) remoteCandidates.Add(candidate.Candidate);
            CheckConnection();
            return true;
        }

        public void Close()
        {
            SignalingState = RTCSignalingState.Closed;
            ConnectionState = RTCPeerConnectionState.Closed;
        }

        public void Dispose()
        {
            if (disposed) return;
            disposed = true;
            Close();
            OnIceCandidate = null;
            OnConnectionStateChange = null;
            OnIceGatheringStateChange = null;
            OnTrack = null;
        }

        // ---- ICE: one loopback host candidate; connected once both sides have candidates

        void Gather()
        {
            if (GatheringState != RTCIceGatheringState.New || transceivers.Count == 0) return;
            GatheringState = RTCIceGatheringState.Gathering;
            var candidate = $"candidate:{Next(1, 99999)} 1 udp 2122260223 127.0.0.1 {Next(49152, 65535)} typ host generation 0 ufrag {iceUfrag}";
            Raise(() => OnIceGatheringStateChange?.Invoke(RTCIceGatheringState.Gathering));
            Raise(() =>
            {
                localCandidates.Add(candidate);
                OnIceCandidate?.Invoke(new RTCIceCandidate(new RTCIceCandidateInit { candidate = candidate, sdpMid = transceivers[0].Mid, sdpMLineIndex = 0 }));
            });
            Raise(() =>
            {
                GatheringState = RTCIceGatheringState.Complete;
                // The local description now carries the gathered candidates, as the real one's does.
                LocalDescription = new RTCSessionDescription { type = LocalDescription.type, sdp = WithCandidates(LocalDescription.sdp) };
                OnIceGatheringStateChange?.Invoke(RTCIceGatheringState.Complete);
                CheckConnection();
            });
        }

        void CheckConnection()
        {
            if (SignalingState != RTCSignalingState.Stable || RemoteDescription.sdp == null || ConnectionState != RTCPeerConnectionState.New) return;
            if (remoteCandidates.Count == 0 || localCandidates.Count == 0) return;
            SetState(RTCPeerConnectionState.Connecting);
            Raise(() => { if (SignalingState != RTCSignalingState.Closed) SetState(RTCPeerConnectionState.Connected); });
        }

        void SetState(RTCPeerConnectionState state)
        {
            ConnectionState = state;
            Raise(() => OnConnectionStateChange?.Invoke(state));
        }

        /// <summary>Events go out between frames on the main thread; none after Dispose.</summary>
        void Raise(Action action) => Engine.Post(() =>
        {
            if (!disposed) action();
        });

        // ---- SDP

        string WriteSdp(bool offer)
        {
            var sdp = new StringBuilder();
            sdp.Append($"v=0\r\no=- {sessionId} {version++} IN IP4 127.0.0.1\r\ns=-\r\nt=0 0\r\n");
            sdp.Append("a=group:BUNDLE " + string.Join(" ", transceivers.Select(t => t.Mid)) + "\r\n");
            foreach (var t in transceivers)
            {
                // The sections carry no a=fingerprint, RTCP or codec parameter lines, which a real
                // WebRTC stack needs before it accepts an SDP; here the SDP only has to pass Check
                // and ReadSdp of another instance of this class.
                sdp.Append(t.Kind == TrackKind.Audio ? "m=audio 9 UDP/TLS/RTP/SAVPF 111\r\n" : "m=video 9 UDP/TLS/RTP/SAVPF 96\r\n");
                sdp.Append($"c=IN IP4 0.0.0.0\r\na=ice-ufrag:{iceUfrag}\r\na=ice-pwd:{icePwd}\r\n");
                sdp.Append(offer ? "a=setup:actpass\r\n" : "a=setup:active\r\n");
                sdp.Append($"a=mid:{t.Mid}\r\na={Direction(t.Direction)}\r\n");
                if (t.SenderTrack != null) sdp.Append($"a=msid:- {t.SenderTrack.Id}\r\n");
                sdp.Append(t.Kind == TrackKind.Audio ? "a=rtpmap:111 opus/48000/2\r\n" : "a=rtpmap:96 VP8/90000\r\n");
                foreach (var c in localCandidates) sdp.Append("a=" + c + "\r\n");
            }
            return sdp.ToString();
        }

        string WithCandidates(string sdp)
        {
            var result = new StringBuilder();
            foreach (var line in sdp.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries).Where(l => !l.StartsWith("a=candidate:")))
            {
                result.Append(line).Append("\r\n");
                if (line.StartsWith("a=rtpmap:"))
                    foreach (var c in localCandidates) result.Append("a=" + c + "\r\n");
            }
            return result.ToString();
        }

        /// <summary>Takes the remote candidates, makes a receiving transceiver for each section of a remote offer
        /// that has none, sets the directions, and raises OnTrack for each section the other side sends in.</summary>
        void ReadSdp(string sdp, bool offer)
        {
            var index = -1;
            RTCRtpTransceiver current = null;
            var received = new List<RTCRtpTransceiver>();
            foreach (var line in sdp.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (line.StartsWith("m="))
                {
                    index++;
                    current = index < transceivers.Count ? transceivers[index] : null;
                    if (current == null && offer)
                    {
                        current = new RTCRtpTransceiver(line.StartsWith("m=audio") ? TrackKind.Audio : TrackKind.Video, RTCRtpTransceiverDirection.RecvOnly, index.ToString());
                        transceivers.Add(current);
                    }
                }
                else if (line.StartsWith("a=candidate:"))
                {
                    if (!remoteCandidates.Contains(line.Substring(2))) remoteCandidates.Add(line.Substring(2));
                }
                else if (current == null) { }
                else if (line.StartsWith("a=mid:") && offer) current.Mid = line.Substring(6);
                else if (line == "a=sendonly" || line == "a=sendrecv" || line == "a=recvonly" || line == "a=inactive")
                {
                    var remoteSends = line == "a=sendonly" || line == "a=sendrecv";
                    if (offer)
                    {
                        var sends = current.SenderTrack != null && (line == "a=recvonly" || line == "a=sendrecv");
                        current.Direction = remoteSends
                            ? (sends ? RTCRtpTransceiverDirection.SendRecv : RTCRtpTransceiverDirection.RecvOnly)
                            : (sends ? RTCRtpTransceiverDirection.SendOnly : RTCRtpTransceiverDirection.Inactive);
                    }
                    if (remoteSends) received.Add(current);
                }
            }
            // OnTrack is raised again for every remote description in which the section sends,
            // renegotiations included, whereas WebRTC raises it only when receiving on that
            // transceiver begins.
            foreach (var t in received) Raise(() => OnTrack?.Invoke(new RTCTrackEvent(t)));
        }

        static string Direction(RTCRtpTransceiverDirection d) =>
            d == RTCRtpTransceiverDirection.SendOnly ? "sendonly"
            : d == RTCRtpTransceiverDirection.RecvOnly ? "recvonly"
            : d == RTCRtpTransceiverDirection.Inactive ? "inactive"
            : "sendrecv";

        static int Next(int min, int max)
        {
            lock (random) return random.Next(min, max);
        }

        static string Token(int length)
        {
            const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/";
            lock (random) return new string(Enumerable.Range(0, length).Select(_ => chars[random.Next(chars.Length)]).ToArray());
        }
    }
}
