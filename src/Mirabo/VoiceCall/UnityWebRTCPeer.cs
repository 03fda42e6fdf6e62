/*
 * Stateless helpers, so that both handlers build their connections and convert candidates the same
 * way.
 */
using System.Linq;
using Unity.WebRTC;

namespace Mirabo.VoiceCall
{
    /// <summary>
    /// What the Unity.WebRTC peer handlers share: the connection's configuration from a PeerConfig,
    /// and candidates between Unity.WebRTC and the room's IceData.
    /// </summary>
    internal static class UnityWebRTCPeer
    {
        /// <summary>
        /// Each IceServerConfig maps one-to-one to an RTCIceServer, and an empty list gives a
        /// connection with no ICE servers. Both config and its list must be non-null.
        /// </summary>
        public static RTCPeerConnection CreateConnection(PeerConfig config)
        {
            var configuration = new RTCConfiguration
            {
                iceServers = config.iceServers
                    .Select(s => new RTCIceServer { urls = s.urls, username = s.username, credential = s.credential })
                    .ToArray()
            };
            return new RTCPeerConnection(ref configuration);
        }

        /// <summary>
        /// A field-for-field copy; a null SdpMLineIndex stays null.
        /// </summary>
        public static IceData ToIceData(RTCIceCandidate candidate)
        {
            return new IceData
            {
                candidate = candidate.Candidate,
                sdpMid = candidate.SdpMid,
                sdpMLineIndex = candidate.SdpMLineIndex
            };
        }

        /// <summary>
        /// The inverse of ToIceData, with the same three fields.
        /// </summary>
        public static RTCIceCandidate ToCandidate(IceData ice)
        {
            return new RTCIceCandidate(new RTCIceCandidateInit
            {
                candidate = ice.candidate,
                sdpMid = ice.sdpMid,
                sdpMLineIndex = ice.sdpMLineIndex
            });
        }

        /// <summary>
        /// A null connection counts as not connected.
        /// </summary>
        public static bool IsConnected(RTCPeerConnection connection)
        {
            return connection != null && connection.ConnectionState == RTCPeerConnectionState.Connected;
        }
    }
}
