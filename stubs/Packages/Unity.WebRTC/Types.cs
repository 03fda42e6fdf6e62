// Stand-in for Unity.WebRTC: the descriptions, candidates, configuration, states, transceivers, tracks and the
// async operations of the peer connection. Tracks carry no sound: an audio track keeps its enabled flag and, once
// received, the AudioSource it plays into.
using System;
using UnityEngine;

namespace Unity.WebRTC
{
    public enum RTCSdpType { Offer, Pranswer, Answer, Rollback }
    public enum RTCSignalingState { Stable, HaveLocalOffer, HaveLocalPrAnswer, HaveRemoteOffer, HaveRemotePrAnswer, Closed }
    public enum RTCPeerConnectionState { New, Connecting, Connected, Disconnected, Failed, Closed }
    public enum RTCIceGatheringState { New, Gathering, Complete }
    public enum RTCRtpTransceiverDirection { SendRecv, SendOnly, RecvOnly, Inactive, Stopped }
    public enum TrackKind { Audio, Video }
    public enum RTCErrorType { None, InvalidState }

    public struct RTCSessionDescription
    {
        public RTCSdpType type;
        public string sdp;
    }

    public struct RTCError
    {
        public RTCErrorType errorType;
        public string message;
    }

    public struct RTCIceServer
    {
        public string[] urls;
        public string username;
        public string credential;
    }

    public struct RTCConfiguration
    {
        public RTCIceServer[] iceServers;
    }

    public class RTCIceCandidateInit
    {
        public string candidate;
        public string sdpMid;
        public int? sdpMLineIndex;
    }

    public class RTCIceCandidate
    {
        public RTCIceCandidate(RTCIceCandidateInit init)
        {
            Candidate = init?.candidate ?? "";
            SdpMid = init?.sdpMid;
            SdpMLineIndex = init?.sdpMLineIndex;
        }

        public string Candidate { get; }
        public string SdpMid { get; }
        public int? SdpMLineIndex { get; }
    }

    public class RTCRtpTransceiverInit
    {
        public RTCRtpTransceiverDirection? direction;
    }

    public class RTCRtpTransceiver
    {
        internal RTCRtpTransceiver(TrackKind kind, RTCRtpTransceiverDirection direction, string mid)
        {
            Kind = kind;
            Direction = direction;
            Mid = mid;
            // Every transceiver gets an audio receiver track, even for TrackKind.Video.
            // Unity.WebRTC gives a video transceiver a video receiver track.
            ReceiverTrack = new AudioStreamTrack();
        }

        internal TrackKind Kind { get; }
        internal MediaStreamTrack SenderTrack { get; set; }
        internal MediaStreamTrack ReceiverTrack { get; }
        public string Mid { get; internal set; }
        public RTCRtpTransceiverDirection Direction { get; set; }
    }

    public class RTCTrackEvent
    {
        internal RTCTrackEvent(RTCRtpTransceiver transceiver) { Transceiver = transceiver; }

        public RTCRtpTransceiver Transceiver { get; }
        public MediaStreamTrack Track => Transceiver.ReceiverTrack;
    }

    public abstract class MediaStreamTrack : IDisposable
    {
        protected MediaStreamTrack(TrackKind kind) { Kind = kind; }

        public string Id { get; } = Guid.NewGuid().ToString();
        public TrackKind Kind { get; }
        /// <summary>A disabled track sends silence (the sender's mute).</summary>
        public bool Enabled { get; set; } = true;
        /// <summary>
        /// Dispose only clears Enabled, so a disposed track still reads as a normal object with its
        /// Id and Kind.
        /// </summary>
        public virtual void Dispose() => Enabled = false;
    }

    public class AudioStreamTrack : MediaStreamTrack
    {
        /// <summary>A track that sends what the program gives it (here: nothing).</summary>
        public AudioStreamTrack() : base(TrackKind.Audio) { }

        /// <summary>The AudioSource a received track plays into.</summary>
        public AudioSource Source { get; internal set; }
    }

    public static class AudioSourceExtension
    {
        /// <summary>Plays a received audio track through the AudioSource (here: a silent clip of the stream).</summary>
        public static void SetTrack(this AudioSource source, AudioStreamTrack track)
        {
            if (track == null) throw new ArgumentNullException(nameof(track));
            track.Source = source;
            source.clip = AudioClip.Create("WebRTC " + track.Id, 48000, 2, 48000, true);
        }
    }

    /// <summary>An operation that the stand-in finishes at once; yield it or read it right away.</summary>
    public class AsyncOperationBase : CustomYieldInstruction
    {
        public bool IsError { get; protected set; }
        public RTCError Error { get; protected set; }
        public bool IsDone { get; protected set; }
        public override bool keepWaiting => !IsDone;
    }

    public class RTCSessionDescriptionAsyncOperation : AsyncOperationBase
    {
        public RTCSessionDescription Desc { get; private set; }

        internal static RTCSessionDescriptionAsyncOperation Done(RTCSessionDescription desc) =>
            new RTCSessionDescriptionAsyncOperation { Desc = desc, IsDone = true };

        internal static RTCSessionDescriptionAsyncOperation Failed(string message) =>
            new RTCSessionDescriptionAsyncOperation { IsDone = true, IsError = true, Error = new RTCError { errorType = RTCErrorType.InvalidState, message = message } };
    }

    public class RTCSetSessionDescriptionAsyncOperation : AsyncOperationBase
    {
        internal static RTCSetSessionDescriptionAsyncOperation Done() => new RTCSetSessionDescriptionAsyncOperation { IsDone = true };

        internal static RTCSetSessionDescriptionAsyncOperation Failed(string message) =>
            new RTCSetSessionDescriptionAsyncOperation { IsDone = true, IsError = true, Error = new RTCError { errorType = RTCErrorType.InvalidState, message = message } };
    }
}
