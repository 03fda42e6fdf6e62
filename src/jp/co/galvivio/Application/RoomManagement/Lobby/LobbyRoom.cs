using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Colyseus;
using jp.co.galvivio.Application.Auth;
using LucidSight.Runtime.ColyseusSDK.DataModels;
using static Networking.Api;
using UnityEngine;

namespace jp.co.galvivio.Application.RoomManagement.Lobby
{
    /// <summary>
    /// Client side of the lobby: turns server messages into C# events and rejoins after an abnormal
    /// disconnect. Handlers attach to _room, so it must be set before OnRegisterRoomHandlers runs.
    /// </summary>
    public class LobbyRoom : RoomBaseDynamic
    {
        public Action<float> OnLobbyCountDown;
        public Action<LobbyPlayer> OnPlayerJoinSR;
        public Action<LobbyPlayer> OnPlayerLeaveSR;
        public Action<Dictionary<string, LobbyPlayer>> OnUpdatePlayerState;
        public Action OnCancelCourse;
        public Action<string> OnGameRoomCreated;

        public LobbyRoom(string endpoint) : base(endpoint)
        {
        }

        public LobbyRoom() : base(string.Empty)
        {
        }

        protected override void OnRegisterRoomHandlers()
        {
            RegisterRoomEvent();
        }

        private void RegisterRoomEvent()
        {
            _room.OnMessage<LobbyPlayer>("PLAYER_JOIN", (res) => { OnPlayerJoin(res); });
            _room.OnMessage<LobbyPlayer>("PLAYER_LEAVE", (res) => { OnPlayerLeave(res); });
            _room.OnMessage<CountTime>("COUNT_DOWN", (res) => { OnCountDown(res); });
            _room.OnMessage<Dictionary<string, LobbyPlayer>>("GET_PLAYERS", (res) => { OnGetPlayers(res); });
            // READY and UNDO_READY carry the whole player map, like GET_PLAYERS, so all three
            // raise OnUpdatePlayerState with a full snapshot, not a single change.
            _room.OnMessage<Dictionary<string, LobbyPlayer>>("READY", (res) => { OnGetReady(res); });
            _room.OnMessage<Dictionary<string, LobbyPlayer>>("UNDO_READY", (res) => { OnGetUnReady(res); });

            _room.OnMessage<object>("GAME_CANCEL", (res) => {
                Debug.LogError("GAME CANCELED");
                OnCancelCourse?.Invoke();
            });

            _room.OnMessage<object>("MESSAGE", (res) => {});

            _room.OnMessage<RoomInfo>("GAME_ROOM_CREATED", (res) => { OnGameCreated(res); });
            _room.OnJoin += () => { Debug.LogError("LOBBY ROOM : ON JOIN"); };
            _room.OnLeave += (code) =>
            {
                var _closeCode = NativeWebSocket.WebSocketHelpers.ParseCloseCodeEnum(code);
                LucidSightTools.LSLog.Log($"LOBBY ROOM : ON LEAVE =- Reason: {_closeCode} ({code})");
                // Only a close code other than Normal counts as a drop and triggers a rejoin; a
                // Normal close, as after leaving on purpose, stays closed.
                if (_closeCode != NativeWebSocket.WebSocketCloseCode.Normal) SafeReconnect();
            };
        }

        /// <summary>
        /// Rejoins the same room by name, so _room must still hold the previous room. If the
        /// focused share ride is no longer among the available modes, OnCancelCourse fires instead
        /// and no join is attempted.
        /// </summary>
        public override async Task Reconnect()
        {
            var modes = await Networking.Api.PlayMode.GetShareRideMode();
            if(!modes.Any(x => { return x.id == RuntimeData.currentFocusShareRide.id; })) {
                OnCancelCourse?.Invoke();
                return;
            }
            var req = new Dictionary<string, object>();
            req.Add("userId", RuntimeData.user.info.userId);

            await JoinRoomByNameAsync(_room.Name, null, null, req);
        }

        public void SendGetPlayers()
        {
            _room.Send("GET_PLAYERS");
        }

        private void OnPlayerJoin(LobbyPlayer res)
        {
            Debug.LogError("JOIN: " + res.userId);
            Debug.Log("<color=cyan>" + res.ToString() + "</color>");
            OnPlayerJoinSR?.Invoke(res);
        }

        private void OnPlayerLeave(LobbyPlayer res)
        {
            // The payload may be null; the event is still raised with it, so subscribers must
            // accept null.
            if (res != null)
            {
                Debug.LogError("LEAVE: " + res.userId);
                Debug.Log("<color=cyan>" + res.ToString() + "</color>");
            }

            OnPlayerLeaveSR?.Invoke(res);
        }

        private void OnCountDown(CountTime res)
        {
            // countDown arrives as an int and is widened to float for listeners.
            OnLobbyCountDown?.Invoke((float)res.countDown);
        }

        private void OnGetPlayers(Dictionary<string, LobbyPlayer> res)
        {
            Debug.LogError("GET PLAYERS");
            foreach (var entry in res)
            {
                Debug.Log("<color=cyan>" + entry.Value.ToString() + "</color>");
            }

            OnUpdatePlayerState?.Invoke(res);
        }

        private void OnGetReady(Dictionary<string, LobbyPlayer> res)
        {
            Debug.LogError("GET READY PLAYERS");
            foreach (var entry in res)
            {
                Debug.Log("<color=cyan>" + entry.Value.ToString() + "</color>");
            }

            OnUpdatePlayerState?.Invoke(res);
        }

        private void OnGetUnReady(Dictionary<string, LobbyPlayer> res)
        {
            Debug.LogError("GET UNREADY PLAYERS");
            foreach (var entry in res)
            {
                Debug.Log("<color=cyan>" + entry.Value.ToString() + "</color>");
            }

            OnUpdatePlayerState?.Invoke(res);
        }

        private void OnGameCreated(RoomInfo res)
        {
            Debug.LogError("GAME CREATED: " + res.roomId);
            // Listeners get only the id string, not the RoomInfo.
            OnGameRoomCreated?.Invoke(res.roomId);
        }
    }

    [System.Serializable]
    public class RoomInfo
    {
        public string roomId;
    }

    [System.Serializable]
    public class LobbyPlayer
    {
        public bool isReady;
        public string sessionId;
        public int userId;

        public override string ToString()
        {
            return $"{nameof(isReady)}: {isReady}, {nameof(sessionId)}: {sessionId}, {nameof(userId)}: {userId}";
        }
    }

    [System.Serializable]
    public class CountTime
    {
        public int countDown;
    }
}
