/*
 * Runs the WebRTC side of one joined room. Attach subscribes to a room client's publisher events,
 * waits for the session id and, for a host, creates the single upstream handler. Each publisher
 * the room announces gets one downstream handler, keyed by publisher id. That handler is replaced
 * if the publisher is announced again and disposed when the publisher closes or this object is
 * destroyed. Muting works only when the upstream handler implements IMute.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Colyseus;
using Cysharp.Threading.Tasks;
using Mirabo.VoiceCall;
using UnityEngine;
using VoiceRoom.Schemas;

public class WELVOVEXVoiceCallController : MonoBehaviour
{
    private IPeerHandlerFactory _peerHandlerFactory;
    private UpPeerHandler _upPeerHandler;
    /// <summary>
    /// Each entry is disposed before it is removed, so no handler outlives its key.
    /// </summary>
    private Dictionary<string, DownPeerHandler> _downPeerHandlers = new Dictionary<string, DownPeerHandler>();
    /// <summary>
    /// Set only when the upstream handler supports muting; it stays null for non-hosts, which makes
    /// SetMute do nothing.
    /// </summary>
    private IMute _mute;

    private WELVOVEXVoiceCallRoomClient _roomClient;

    public void SetMute(bool isMute)
    {
        if (_mute != null)
        {
            _mute.IsMute = isMute;
        }
    }

    void Awake()
    {
        _peerHandlerFactory = GetComponent<WELVOVEXPeerHandlerFactory>();
    }

    internal void PermissionCallbacks_PermissionDeniedAndDontAskAgain(string permissionName)
    {
        Debug.Log($"{permissionName} PermissionDeniedAndDontAskAgain");
    }

    internal void PermissionCallbacks_PermissionGranted(string permissionName)
    {
        Debug.Log($"{permissionName} PermissionCallbacks_PermissionGranted");
    }

    internal void PermissionCallbacks_PermissionDenied(string permissionName)
    {
        Debug.Log($"{permissionName} PermissionCallbacks_PermissionDenied");
    }

    private async void Start()
    {
        await Task.CompletedTask;
    }


    public async UniTask Attach(ColyseusRoom<VoiceRoomState> roomClient,
        bool isHost = false,
        CancellationToken cancellationToken = default)
    {
        // A fresh GUID on each Attach is used as the peer username.
        var username = GetRandomId();
        _roomClient = new WELVOVEXVoiceCallRoomClient();
        // Events are subscribed and message callbacks registered before the session id is awaited,
        // so messages that arrive during the wait already reach these handlers.
        _roomClient.OnNewPublisher += HandleNewPublisher;
        _roomClient.OnPublisherClosed += HandlePublisherClosed;
        _roomClient.HandleMessage(roomClient);
        await _roomClient.Attach(roomClient, cancellationToken);
        if (isHost)
        {
            // This client's own session id serves as the publisher id for its upstream.
            var publisherId = _roomClient.SessionId;
            try
            {
                var signaler = new UpPeerSignaler(publisherId, _roomClient);
                _upPeerHandler =
                    _peerHandlerFactory.CreateUpPeerHandler(publisherId, username, signaler) as UpPeerHandler;
                if (_upPeerHandler is IMute mute)
                {
                    _mute = mute;
                }
            }
            catch (Exception e)
            {
                // A failed creation is only logged; Attach still completes, with no upstream
                // handler and no mute control.
                Debug.LogError($"Create UpPeerHandler fail!\n Exception: {e.Message}");
            }
        }
    }

    private string GetRandomId()
    {
        return Guid.NewGuid().ToString();
    }

    private void HandleNewPublisher(string publisherId, string username)
    {
        // A repeated announcement disposes the old handler first; without this, Dictionary.Add
        // would throw on the duplicate key.
        if (_downPeerHandlers.ContainsKey(publisherId))
        {
            _downPeerHandlers[publisherId].Dispose();
            _downPeerHandlers.Remove(publisherId);
        }

        var signaler = new DownPeerSignaler(publisherId, _roomClient);
        _downPeerHandlers.Add(publisherId, _peerHandlerFactory.CreateDownPeerHandler(publisherId, username, signaler));
    }

    private void HandlePublisherClosed(string publisherId)
    {
        if (_downPeerHandlers.ContainsKey(publisherId))
        {
            _downPeerHandlers[publisherId].Dispose();
            _downPeerHandlers.Remove(publisherId);
        }
    }

    private void OnDestroy()
    {
        _upPeerHandler?.Dispose();
        foreach (var kvp in _downPeerHandlers)
        {
            kvp.Value?.Dispose();
        }

        _downPeerHandlers.Clear();
    }
}
