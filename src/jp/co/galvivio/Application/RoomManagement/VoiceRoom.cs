/*
 * Wraps the Colyseus voice room. When the base class registers handlers, it hooks leave and error
 * logging. Attach passes the live room to a voice call controller together with whether the local
 * user is the game room's host. Dispose leaves the room without awaiting.
 */
using Colyseus;
using Colyseus.Schema;
using System;
using System.Threading;
using UnityEngine;
using LucidSightTools;
using jp.co.galvivio.Application.RoomManagement.Lobby;
using NativeWebSocket;

namespace jp.co.galvivio.Application.RoomManagement
{
    /// <summary>
    /// global:: is needed because inside this class the name VoiceRoom resolves to the class
    /// itself, not to the schema namespace.
    /// </summary>
    public class VoiceRoom : RoomBase<global::VoiceRoom.Schemas.VoiceRoomState>, IDisposable
    {
        public System.Action<ChatMessage> OnReceivedChat;

        private CancellationTokenSource joinRoomCancellation;
        public VoiceRoom(string endpoint) : base(endpoint) { }

        public bool IsMute { get; set; }

        public VoiceRoom() : base(string.Empty) { }

        protected override void OnRegisterRoomHandlers()
        {
            RegisterRoomEvent();
        }

        public async void Attach(WELVOVEXVoiceCallController voiceCallController)
        {
            // Host status compares the game room's HostId with the current user's id; the
            // controller is attached to this voice room's connection.
            await voiceCallController.Attach(_room, RoomManager.Instance.GameRoom.HostId == RuntimeData.user.info.userId);

            UnityEngine.Debug.LogError($"Attach controller success - sesssion Id: {_room.SessionId} - hostID: {RoomManager.Instance.GameRoom.HostId}");
        }

        private void RegisterRoomEvent()
        {
            Debug.Log("REGISTER VOICE CHAT ROOM");

            _room.OnLeave += OnLeaveRoom;
            _room.OnError += OnError;
        }

        private void OnLeaveRoom(int code)
        {
            WebSocketCloseCode reason = WebSocketHelpers.ParseCloseCodeEnum(code);
            LSLog.Log(string.Format("ROOM : ON LEAVE =- Reason: {0} ({1})", reason, code));

            if (UnityEngine.Application.isPlaying)
            {
                this.joinRoomCancellation?.Dispose();
            }
        }

        private void OnError(int code, string message)
        {
            WebSocketCloseCode reason = WebSocketHelpers.ParseCloseCodeEnum(code);
            LSLog.Log(string.Format("ROOM : ON ERROR =- Reason: {0} ({1})", reason, code));
        }

        public void Dispose()
        {
            if (_room != null)
            {
                // Leave(true) is started but not awaited, so Dispose returns before the leave
                // finishes; with no room joined it does nothing.
                _room.Leave(true).ConfigureAwait(false);
            }
        }
    }
}
