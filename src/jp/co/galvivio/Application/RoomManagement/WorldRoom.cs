/*
 * Manages the world room connection. After joining, it mirrors the state's player map into a local
 * list and forwards server NOTIFICATION messages to OnRecivedNotification. On an abnormal close it
 * starts an automatic reconnect. Reconnect rejoins by name and, once joined, raises a synthetic
 * SHARE_RIDE_REFRESH notification so listeners refresh their data.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Colyseus;
using Colyseus.Schema;
using LucidSightTools;
using jp.co.galvivio.Application.RoomManagement.Lobby;
using NativeWebSocket;
using Newtonsoft.Json;
using UnityEngine;

namespace jp.co.galvivio.Application.RoomManagement
{
    public class WorldRoom : RoomBase<WorldRoomState>
    {
        private CancellationTokenSource joinRoomCancellation;
        /// <summary>
        /// Mirrors State.players through the add and remove callbacks, and is cleared whenever the
        /// room is left.
        /// </summary>
        private List<Player> users = new List<Player>();
        public System.Action<Notification> OnRecivedNotification;

        private CancellationTokenSource _reconnectCancellationTokenSource;

        public WorldRoom(string endpoint) : base(endpoint) { }

        public WorldRoom() : base(string.Empty) { }

        protected override void OnRegisterRoomHandlers()
        {
            RegisterRoomEvent();
        }

        private void RegisterRoomEvent()
        {
            Debug.Log("REGISTER ROOM EVENT FOR WORLDROOM");
            _room.OnLeave += OnLeaveRoom;
            _room.OnError += OnError;
            _room.State.players.OnAdd += OnAddPlayer;
            _room.State.players.OnRemove += OnRemovePlayer;
            _room.OnMessage<Notification>("NOTIFICATION", res =>
            {
                OnReceiveNotification(res);
            });
        }

        private void OnLeaveRoom(int code)
        {
            WebSocketCloseCode reason = WebSocketHelpers.ParseCloseCodeEnum(code);
            LSLog.Log(string.Format("WORLD ROOM : ON LEAVE =- Reason: {0} ({1})", reason, code));

            users.Clear();
            if (UnityEngine.Application.isPlaying)
            {
                this.joinRoomCancellation?.Dispose();
            }

            // Cancels and releases the token of any reconnect started by an earlier leave before
            // deciding whether to start a new one.
            if (_reconnectCancellationTokenSource != null)
            {
                _reconnectCancellationTokenSource.Cancel();
                _reconnectCancellationTokenSource.Dispose();
                _reconnectCancellationTokenSource = null;
            }

            // A Normal close code means a clean leave, so no reconnect follows; any other code,
            // such as an abnormal drop, starts SafeReconnect with a fresh token.
            if (reason != WebSocketCloseCode.Normal)
            {
                _reconnectCancellationTokenSource = new CancellationTokenSource();
                SafeReconnect(_reconnectCancellationTokenSource.Token);
            }
        }

        public override async Task Reconnect()
        {
            // Bridges the join's success and error callbacks into one awaitable; the Try methods
            // ignore any second call.
            var utcs = new Cysharp.Threading.Tasks.UniTaskCompletionSource();

            await JoinRoomByNameAsync("WORLDROOM", () =>
            {
                utcs.TrySetResult();
            },
            (string error) =>
            {
                Debug.LogError("WorldRoom Reconnect Error: " + error);
                utcs.TrySetException(new System.Exception(error));
            });

            // Throws if the error callback fired, so the refresh notification below is sent only
            // after a successful rejoin.
            await utcs.Task;

            OnRecivedNotification?.Invoke(new Notification()
            {
                type = "SHARE_RIDE_REFRESH"
            });
        }

        private void OnError(int code, string message)
        {
            WebSocketCloseCode reason = WebSocketHelpers.ParseCloseCodeEnum(code);
            LSLog.Log(string.Format("WORLD ROOM : ON ERROR =- Reason: {0} ({1})", reason, code));
        }

        private void OnAddPlayer(string key, Player player)
        {
            LSLog.Log("WorldRoom OnAddPlayer: " + player.name + "\n" + JsonConvert.SerializeObject(player));
            users.Add(player);
        }

        private void OnRemovePlayer(string key, Player player)
        {
            LSLog.Log("WorldRoom OnRemovePlayer: " + player.name + "\n" + JsonConvert.SerializeObject(player));
            // Removes the first matching entry; if the player is not in the list, nothing changes.
            users.Remove(player);
        }

        private void OnReceiveNotification(Notification res)
        {
            this.OnRecivedNotification?.Invoke(res);

        }
    }

}
