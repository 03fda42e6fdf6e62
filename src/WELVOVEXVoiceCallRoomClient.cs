/*
 * Adapts a Colyseus room to the signaling API that the WebRTC handlers use. HandleMessage maps
 * named room messages to C# events. The Send methods post offers, answers, ICE candidates and
 * cam/mic state back through the room. Attach waits until the room has a session id and then
 * requests the current cam/mic states of all users. A new-publisher message sends a subscribe
 * request before listeners are told about the publisher.
 */
using System;
using System.Threading;
using Colyseus;
using Cysharp.Threading.Tasks;
using Mirabo.VoiceCall;
using UnityEngine;
using VoiceRoom.Schemas;

public class WELVOVEXVoiceCallRoomClient : ISignalingClientApi
{
    private ColyseusRoom<VoiceRoomState> _roomClient;
    public event Action OnResetReady;
    public event Action<string, string> OnNewPublisher;
    public event Action<string, bool, bool> OnStateCamMic;
    public event Action<string> OnPublisherClosed;
    public event Action<SdpData> OnSdpAnswer;
    public event Action<string, SdpData> OnSdpOffer;
    public event Action<string, IceData> OnIceUpdate;

    public string SessionId { get; private set; }

    public async UniTask Attach(ColyseusRoom<VoiceRoomState> roomClient,
        CancellationToken cancellationToken = default)
    {
        _roomClient = roomClient;
        // Checks once per frame at PreLateUpdate until the room reports a non-empty session id;
        // cancelling the token ends the wait by throwing out of Attach.
        await UniTask.WaitUntil(() => !string.IsNullOrEmpty(_roomClient.SessionId),
            PlayerLoopTiming.PreLateUpdate, cancellationToken);
        SessionId = _roomClient.SessionId;
        Debug.Log($"SessionId: {SessionId}");
        // Requested only once the session id exists; the reply arrives through
        // HandleReceiveStateCamMic.
        GetCamMicStates();
    }

    public void HandleMessage(ColyseusRoom<VoiceRoomState> roomClient)
    {
        _roomClient = roomClient;
        _roomClient.OnMessage<OnNewPublisherDto>("WEBRTC_NEW_PUBLISHER", HandleNewPublisher);
        _roomClient.OnMessage<OnPublisherClosedDto>("WEBRTC_PUBLISHER_CLOSED", HandlePublisherClosed);
        _roomClient.OnMessage<OnSdpAnswerDto>("WEBRTC_SDP_ANSWER", HandleSdpAnswer);
        _roomClient.OnMessage<OnIceUpdateDto>("WEBRTC_ICE_UPDATE", HandleIceUpdate);
        _roomClient.OnMessage<OnSdpOfferDto>("WEBRTC_SDP_OFFER", HandleSdpOffer);
        _roomClient.OnMessage<OnStateCamMicDto>("UPDATE_STATE_CAM_MIC",
            HandleStateCamMic);
        _roomClient.OnMessage<ReceiveStateCamMicDto>("GET_STATE_CAM_MIC",
            HandleReceiveStateCamMic);
        // The reset payload is ignored; listeners learn only that a reset happened.
        _roomClient.OnMessage<object>("WEBRTC_RESET_CALL", _ =>
        {
            Debug.Log("WEBRTC_RESET_CALL");
            OnResetReady?.Invoke();
        });
    }

    /// <summary>
    /// Null-conditional, so calling this before a room is assigned sends nothing.
    /// </summary>
    public void ResetVoiceCall() => _roomClient?.Send("WEBRTC_RESET_CALL", new ResetReq());


    void HandleStateCamMic(OnStateCamMicDto dto)
    {
        // Single-user update; a null DTO or null state is dropped without raising the event.
        if (dto != null && dto.stateCamMic != null)
        {
            var userState = dto.stateCamMic;
            Debug.Log($"HandleReceiveStateCamMic : {userState.publisherId}, {userState.camera},{userState.micro}");
            OnStateCamMic?.Invoke(userState.publisherId, userState.camera, userState.micro);
        }
    }

    void HandleReceiveStateCamMic(ReceiveStateCamMicDto dto)
    {
        Debug.Log("HandleReceiveStateCamMic");
        if (dto != null && dto.users != null)
        {
            // Bulk reply: one OnStateCamMic event is raised for each listed user.
            foreach (var userState in dto.users)
            {
                OnStateCamMic?.Invoke(userState.publisherId, userState.camera, userState.micro);
            }
        }
    }

    public void GetCamMicStates()
    {
        Debug.Log("Get cam mic states");
        _roomClient?.Send("GET_STATE_CAM_MIC", new ResetReq());
    }

    public void UpdateCamMicStatus(string publisherId, string username, bool camState, bool micState)
    {
        Debug.Log($"Update state cam mic : {publisherId},{camState},{micState}");
        // The returned task is not awaited, so this method returns before the message is sent.
        _roomClient.Send("UPDATE_STATE_CAM_MIC",
            new StateCamMic()
            {
                publisherId = publisherId,
                username = username,
                camera = camState,
                micro = micState
            }).ConfigureAwait(false);
    }

    void HandleNewPublisher(OnNewPublisherDto dto)
    {
        Debug.Log($"Detect new publisher {dto.publisherId},{dto.username}");
        // The subscribe request is sent before OnNewPublisher fires, so the controller creates its
        // down handler only after the request has gone out.
        _roomClient.Send("WEBRTC_SUBSCRIBE", new SubcribeDto()
        {
            publisherId = dto.publisherId,
        }).ConfigureAwait(false);
        OnNewPublisher?.Invoke(dto.publisherId, dto.username);
    }

    void HandlePublisherClosed(OnPublisherClosedDto dto)
    {
        Debug.Log($"Detect publisher closed {dto.publisherId}");
        OnPublisherClosed?.Invoke(dto.publisherId);
    }

    void HandleSdpAnswer(OnSdpAnswerDto dto)
    {
        // Answers carry only SDP and no publisher id, matching SendOffer, which also names no
        // peer.
        OnSdpAnswer?.Invoke(dto.sdp);
    }

    void HandleIceUpdate(OnIceUpdateDto dto)
    {
        // ICE updates and offers pass the publisher id along so that listeners can tell the remote
        // peers apart.
        OnIceUpdate?.Invoke(dto.publisherId, dto.ice);
    }

    void HandleSdpOffer(OnSdpOfferDto dto)
    {
        OnSdpOffer?.Invoke(dto.publisherId, dto.sdp);
    }

    public void SendAnswer(string otherPeerId, SdpData sdp)
    {
        // Answers and ICE updates name the remote publisher they belong to.
        _roomClient.Send("WEBRTC_SDP_ANSWER", new AnswerSdpDto()
        {
            publisherId = otherPeerId,
            sdp = sdp
        }).ConfigureAwait(false);
    }

    public void SendIceUpdate(string otherPeerId, IceData ice)
    {
        _roomClient.Send("WEBRTC_ICE_UPDATE", new UpdateIceDto()
        {
            publisherId = otherPeerId,
            ice = ice
        }).ConfigureAwait(false);
    }

    public void SendOffer(SdpData sdp)
    {
        // Publishing uses the WEBRTC_PUBLISH message and carries only the local SDP.
        _roomClient.Send("WEBRTC_PUBLISH", new PublishDto()
        {
            sdp = sdp
        }).ConfigureAwait(false);
    }
}
