/*
 * Provides a static front for connecting to and leaving five kinds of Colyseus room, each held as
 * a readonly field on the singleton instance. QuickConnect sets the target room's endpoint from
 * RoomConfig, joins by name and hands the room the matching static ready callback. The join runs
 * fire-and-forget, so outcomes surface only through the callbacks. The leave and reconnect helpers
 * forward to the same room objects.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UniRx.Async;
using UnityEngine;
using jp.co.galvivio.Application.RoomManagement.Lobby;

namespace jp.co.galvivio.Application.RoomManagement
{
    public partial class RoomManager : SingletonMonoBehaviour<RoomManager>
    {
        public static Action OnApplicationQuitEvent;

        public static Action OnGameRoomReady;
        public static Action OnWorldRoomReady;
        public static Action OnGhostRoomReady;
        public static Action OnLiveRoomReady;
        public static Action OnVoiceRoomReady;
        public static Action OnLobbyRoomReady;

        public static int mode = 0;
        public static bool isStreetView = false;
        public static Action<GameServerErrorCode, string> OnServerError;

        protected override void DoOnApplicationQuit()
        {
            base.DoOnApplicationQuit();
            OnApplicationQuitEvent?.Invoke();
        }

        public static void QuickConnect(string roomName, Dictionary<string, object> options, Room roomType = Room.GAME_ROOM)
        {
            // Forget starts the async join without awaiting it, so this returns before the room is
            // joined.
            QuickConnectAsync(roomName, options, roomType).Forget();
        }
        public static void QuickConnectId(string roomId, Dictionary<string, object> options, Room roomType = Room.GAME_ROOM)
        {
            QuickConnectAsyncId(roomId, options, roomType).Forget();
        }

        private static async UniRx.Async.UniTask QuickConnectAsync(string roomName, Dictionary<string, object> options, Room roomType)
        {
            switch (roomType)
            {
                case Room.WORLD_ROOM:
                    Instance.WorldRoom.EndPoint = RoomConfig.Room.mainRoomDomain;
                    // The ready delegate is read here, at call time; because C# delegates are
                    // immutable, handlers subscribed after this point are not called for this
                    // join.
                    await Instance.WorldRoom.JoinRoomByNameAsync(roomName, OnWorldRoomReady, null, options);
                    break;
                case Room.GAME_ROOM:
                    Instance.GameRoom.EndPoint = RoomConfig.Room.mainRoomDomain;
                    await Instance.GameRoom.JoinRoomByNameAsync(roomName, OnGameRoomReady, (err) => { 
                        Debug.LogError("Gameroom: " + err);
                        // Only errors whose text contains "Local schema" are raised as a Schema
                        // server error; all others are just logged.
                        if (err.Contains("Local schema"))
                        {
                            OnServerError?.Invoke(GameServerErrorCode.Schema, err);
                        }
                    }, options);
                    break;
                case Room.LIVE_ROOM:
                    Instance.LiveRoom.EndPoint = RoomConfig.Room.mainRoomDomain;
                    await Instance.LiveRoom.JoinRoomByNameAsync(roomName, OnLiveRoomReady, null, options);
                    break;
                case Room.VOICE_ROOM:
                    // Voice is the only room type that connects to voiceRoomDomain; the rest use
                    // mainRoomDomain.
                    Instance.VoiceRoom.EndPoint = RoomConfig.Room.voiceRoomDomain;
                    await Instance.VoiceRoom.JoinRoomByNameAsync(roomName, OnVoiceRoomReady, null, options);
                    break;
                case Room.LOBBY_ROOM:
                    Instance.LobbyRoom.EndPoint = RoomConfig.Room.mainRoomDomain;
                    await Instance.LobbyRoom.JoinRoomByNameAsync(roomName, OnLobbyRoomReady, null, options);
                    break;
            }
        }
        private static async UniRx.Async.UniTask QuickConnectAsyncId(string roomId, Dictionary<string, object> options, Room roomType)
        {
            // Joining by id is handled only for the game room; any other room type returns without
            // doing anything.
            if (roomType == Room.GAME_ROOM)
            {
                Instance.GameRoom.EndPoint = RoomConfig.Room.mainRoomDomain;
                await Instance.GameRoom.JoinRoomByIdAsync(roomId, OnGameRoomReady, null, options);
            }  
        }
        public static void Disconnect()
        {
            // Only the game room is left; the other rooms stay connected.
            Instance.GameRoom.Leave().Forget();
            
        }
        public static void LeaveChat()
        {
            Instance.LiveRoom.Leave().Forget();
        }

        public static void LeaveLobby()
        {
            // Checks that the singleton exists first, so calling this with no instance does
            // nothing.
            if (Instance != null && Instance.LobbyRoom != null)
            {
                Instance.LobbyRoom.Leave().Forget();
            }
            
        }

        /// <summary>
        /// Unlike the other leave helpers, this one can be awaited, so callers can wait until the
        /// world room has been left.
        /// </summary>
        public static async UniRx.Async.UniTask LeaveWorld()
        {
            if (Instance != null && Instance.WorldRoom != null)
            {
                await Instance.WorldRoom.Leave();
            }
             
        }
        public static async Task ReconnectGameRoomAsync()
        {
            await Instance.GameRoom.Reconnect();
        }

        public static async Task ReconnectWorldRoomAsync()
        {
            await Instance.WorldRoom.Reconnect();
        }



        public readonly GameRoom GameRoom = new GameRoom();
        public readonly WorldRoom WorldRoom = new WorldRoom();
        /// <summary>
        /// The chat room is exposed as LiveRoom; it is the room joined as LIVE_ROOM and left by
        /// LeaveChat.
        /// </summary>
        public readonly ChatRoom LiveRoom = new ChatRoom();
        public readonly VoiceRoom VoiceRoom = new VoiceRoom();
        public readonly LobbyRoom LobbyRoom = new LobbyRoom();
    }
}
