/*
 * Builds the WebRTC up and down peer handlers that the voice call controller asks for. Each
 * handler gets a PeerConfig holding the given username and an ICE server list. The peer connection
 * of each new handler is stored in a serialized field, so only the most recent up connection and
 * down connection are held.
 */
using System.Collections.Generic;
using Mirabo.VoiceCall;
using Unity.WebRTC;
using UnityEngine;

public class WELVOVEXPeerHandlerFactory : MonoBehaviour, IPeerHandlerFactory
{
    [SerializeField]
    private RTCPeerConnection _upPeerConnection;

    [SerializeField]
    private RTCPeerConnection _downPeerConnection;

    private List<IceServerConfig> _iceServerConfigs = new List<IceServerConfig>();

    void Awake()
    {
    }

    public DownPeerHandler CreateDownPeerHandler(
        string peerId,
        string username,
        ISignaler signaler
    )
    {
        var d = new UnityWebRTCDownPeerHandler(peerId, signaler, GetPeerConfig(username));
        // Down handlers play received voice through the shared voice mixer group.
        d.SetAudioMixerGroup(SoundManager.Instance.voiceAudioMixerGroup);
        _downPeerConnection = d._peerConnection;
        return d;
    }

    public UpPeerHandler CreateUpPeerHandler(
        string peerId,
        string username,
        ISignaler signaler
    )
    {
        var u = new UnityWebRTCUpPeerHandler(peerId, signaler, GetPeerConfig(username));
        _upPeerConnection = u._peerConnection;
        return u;
    }

    public void UpdateIceServerConfigs(List<IceServerConfig> iceServerConfigs)
    {
        Debug.Log($"UpdateIceServerConfigs {iceServerConfigs.Count}");
        _iceServerConfigs.Clear();
        _iceServerConfigs.AddRange(iceServerConfigs);
    }

    PeerConfig GetPeerConfig(string username)
    {
        // The list is cleared and refilled with one TURN entry on every call, so each handler gets
        // that same entry and any list stored by UpdateIceServerConfigs is replaced. The returned
        // config holds this list instance itself.
        _iceServerConfigs.Clear();
        var config = new IceServerConfig();
        config.urls = new string[] { "turn:turn.voiceroom.example:3478" };
        config.username = "TURN_USERNAME";
        config.credential = "TURN_CREDENTIAL";
        _iceServerConfigs.Add(config);
        return new PeerConfig() { username = username, iceServers = _iceServerConfigs };
    }

    void OnDestroy()
    {
    }
}
