/*
 * Keeps a chat room's player list and forwards incoming chat messages. When the base class calls
 * OnRegisterRoomHandlers, the room subscribes to the connection's leave and error events and to
 * the state's players and chatMessages collections. Player add and remove events are mirrored into
 * a local list, and each added chat message is passed to OnReceivedChat. Leaving the room clears
 * the list.
 */
using Colyseus;
using Colyseus.Schema;
using System.Collections.Generic;
using System.Threading;
using System;
using UnityEngine;
using Newtonsoft.Json;
using Cysharp.Threading.Tasks;
using LucidSightTools;

namespace jp.co.galvivio.Application.RoomManagement
{
    public class ChatRoom : RoomBase<ChatRoomState>
    {
        /// <summary>
        /// Local copy of the players in the room state, kept in step by OnAddPlayer and
        /// OnRemovePlayer and emptied on leave.
        /// </summary>
        List<ChatPlayer> users = new List<ChatPlayer>();
        private CancellationTokenSource joinRoomCancellation;
        /// <summary>
        /// Set by the consumer; receives every chat message added to the state, in the order the
        /// state reports them.
        /// </summary>
        public Action<ChatMessage> OnReceivedChat;

        public ChatRoom(string endpoint) : base(endpoint)
        {
        }


        /// <summary>
        /// Passes an empty endpoint to the base class.
        /// </summary>
        public ChatRoom() : base(string.Empty)
        {
        }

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

            // Only additions are observed, so chat entries that are later changed or removed raise
            // no callback.
            _room.State.chatMessages.OnAdd += OnChatUpdate;
        }

        void OnLeaveRoom(int code)
        {
            var closeCodeEnum = NativeWebSocket.WebSocketHelpers.ParseCloseCodeEnum(code);
            LSLog.Log($"ROOM : ON LEAVE =- Reason: {closeCodeEnum} ({code})");
            // Cleared on every leave, whatever the close code.
            users.Clear();
            // The token source is disposed only while the application is playing.
            if (UnityEngine.Application.isPlaying)
            {
                joinRoomCancellation?.Dispose();
            }
        }

        void OnError(int code, string message)
        {
            var closeCodeEnum = NativeWebSocket.WebSocketHelpers.ParseCloseCodeEnum(code);
            LSLog.Log($"ROOM : ON ERROR =- Reason: {closeCodeEnum} ({code})");
        }

        private void OnAddPlayer(string key, ChatPlayer player)
        {
            LSLog.Log("OnAddPlayer: " + player.name + "\n" + JsonConvert.SerializeObject(player));
            users.Add(player);
        }

        private void OnRemovePlayer(string key, ChatPlayer player)
        {
            LSLog.Log("OnRemovePlayer: " + player.name + "\n" + JsonConvert.SerializeObject(player));
            users.Remove(player);
        }

        private void OnChatUpdate(int key, ChatMessage chatMessages)
        {
            OnReceivedChat?.Invoke(chatMessages);
        }
    }
}
