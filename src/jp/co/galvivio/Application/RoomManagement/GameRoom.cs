/*
 * Wraps a game room connection and re-raises its traffic as public callbacks and events. When the
 * base class calls OnRegisterRoomHandlers, the room subscribes to leave and error events, to
 * whole-state changes, to the players, entities and ranking collections, and to named server
 * messages. Each handler logs the event and forwards it to its matching callback. Players are also
 * mirrored in a local list, which GetUsers reads and which is cleared on leave.
 * JoinRoomAndSendDataAsync records the target RoomData and joins with a timeout only when the room
 * id differs from the current one. RoomData and DedicatedAddress are plain serializable holders.
 */
using Colyseus;
using Colyseus.Schema;
using System.Collections.Generic;
using System.Threading;
using System;
using UnityEngine;
using Newtonsoft.Json;
using NativeWebSocket;
using LucidSightTools;
using UniRx.Async;
using UnityEngine.SceneManagement;
using System.Linq;

namespace jp.co.galvivio.Application.RoomManagement
{
    public class GameRoom : RoomBase<GameRoomState>
    {
        /// <summary>
        /// Mirror of the state's players, filled and emptied only by the add, remove and leave
        /// handlers.
        /// </summary>
        List<Player> users = new List<Player>();
        private CancellationTokenSource joinRoomCancellation;
        /// <summary>
        /// The RoomData passed to the last JoinRoomAndSendDataAsync call that got past the null
        /// check, recorded even if the join later fails or times out.
        /// </summary>
        public RoomData currentRoom;
        public Action<string> OnPublisherRemovePlayer;
        public Action<Player> OnPublisherAddPlayer;
        public Action<Entity> OnPublisherRemoveEnity;
        public Action<Entity> OnPublisherAddEnity;
        public Action<Entity> OnPublisherUpdateEnity;
        public Action<GameRoomState> OnStartRacing;
        /// <summary>
        /// Receives the ranking key and the session id of the player stored under that key.
        /// </summary>
        public Action<string, string> OnRankingChange;
        public Action<ResultGame> OnPublisherFinishGame;
        public Action<float> OnWaitingTime;
        public Action<string> OnPublisherUseItem;
        /// <summary>
        /// Receives the LIKE_PLAYER payload serialized back to a JSON string, not the LikeData
        /// object.
        /// </summary>
        public Action<string> onPlayerLiked;
        public Action<Likechat> onChatReceived;
        public Action<CutIn> onCutInReceived;
        public Action<MessageData> onMessageReceived;
        public Action<NotifyMessageData> onNotifyMessageReceived;
        public event Action<ChallengeDto> ChallengeStartEventReceived;
        public event Action<ChallengeDto> ChallengeFinishEventReceived;

        /// <summary>
        /// Overwritten on every non-null call to JoinRoomAndSendDataAsync.
        /// </summary>
        bool isAutoChangeScene = true;
        public event Action<ChallengeStartData> OnChalengeStart;
        public event Action<ChallengeCompleteData> OnChallengeComplete;

        /// <summary>
        /// Reads the live state on each access, so it reflects the latest server patch.
        /// </summary>
        public int HostId
        {
            get
            {
                return _room.State.hostId;
            }
        }

        public string RoomID
        {
            get
            {
                return _room.Id;
            }
        }

        public string GameData
        {
            get
            {
                return _room.State.gameData;
            }
        }
        public GameRoom() : base(string.Empty)
        {
        }
        public GameRoom(string endpoint) : base(endpoint)
        {
        }

        /// <summary>
        /// Returns a copy, so callers cannot change the internal list through it.
        /// </summary>
        public Player[] GetUsers()
        {
            return users.ToArray();
        }

        protected override void OnRegisterRoomHandlers()
        {
            RegisterRoomEvent();
        }

        private void RegisterRoomEvent()
        {
            _room.OnLeave += OnLeaveRoom;
            _room.OnError += OnError;

            _room.OnStateChange += OnChangeRoomState;
            _room.State.players.OnAdd += OnAddPlayer;
            _room.State.players.OnRemove += OnRemovePlayer;
            _room.State.entities.OnAdd += OnAddEntityHandler;
            _room.State.entities.OnRemove += OnRemoveEntityHandler;
            _room.State.entities.OnChange += OnUpdateEntityHandler;

            // Additions and changes share one handler, so both a new ranking entry and an updated
            // one raise OnRankingChange.
            _room.State.ranking.OnAdd += OnUpdateRanking;
            _room.State.ranking.OnChange += OnUpdateRanking;

            // FINISH arrives as a raw string and is parsed into ResultGame inside OnFinishGame.
            _room.OnMessage<string>("FINISH", (res) => { OnFinishGame(res); });
            _room.OnMessage<string>("item", (res) => { OnUseItem(res); });
            _room.OnMessage<LikeData>("LIKE_PLAYER", (res) => { OnPlayerLiked(res); });
            _room.OnMessage<Likechat>("LIVECHAT", (res) => { OnReceivedLiveChat(res); });
            _room.OnMessage<MessageData>("MESSAGE", (res) => { OnReceivedMessage(res); });
            _room.OnMessage<CutIn>("CUTIN", (res) => { OnReceivedCutIn(res); });
            _room.OnMessage<NotifyMessageData>("TOAST", (res) => { OnReceivedNotifyMessage(res); });
            _room.OnMessage<ChallengeStartData>("CHALLENGE_START", (res) => { OnReceivedChallengeStart(res); });
            _room.OnMessage<ChallengeCompleteData>("CHALLENGE_COMPLETE", (res) => { OnReceivedChallengeComplete(res); });
        }

        private void OnReceivedChallengeStart(ChallengeStartData res)
        {
            Debug.Log("GET CHALLENGE START NOTI");
            OnChalengeStart?.Invoke(res);
        }

        private void OnReceivedChallengeComplete(ChallengeCompleteData res)
        {
            Debug.Log("GET CHALLENGE COMPLETE NOTI");
            OnChallengeComplete?.Invoke(res);
        }

        private void OnReceivedCutIn(CutIn res)
        {
            onCutInReceived?.Invoke(res);
        }

        private void OnReceivedLiveChat(Likechat res)
        {
            onChatReceived?.Invoke(res);
        }

        private void OnReceivedMessage(MessageData res)
        {
            Debug.Log("OnReceivedMessage from: " + JsonConvert.SerializeObject(res));
            onMessageReceived?.Invoke(res);
        }

        private void OnReceivedNotifyMessage(NotifyMessageData res)
        {
            Debug.Log("OnReceivedMessage from: " + JsonConvert.SerializeObject(res));
            onNotifyMessageReceived?.Invoke(res);
        }

        /// <summary>
        /// Runs on every state patch. While isRacing is true, OnStartRacing fires on each patch,
        /// not once. Otherwise the waiting time is forwarded only in the Group, Mona and Relay
        /// modes. For example, in Group mode with isRacing false and waitingTime 12.5,
        /// OnWaitingTime receives 12.5, and in any other mode nothing fires.
        /// </summary>
        void OnChangeRoomState(GameRoomState state, bool isFirstState)
        {
            if (state.isRacing)
            {
                OnStartRacing?.Invoke(state);
            }
            else
            {
                if (RoomManager.mode == GameConstants.GameMode.Group ||
                    RoomManager.mode == GameConstants.GameMode.Mona ||
                    RoomManager.mode == GameConstants.GameMode.Relay)
                {
                    OnWaitingTime?.Invoke(state.waitingTime);
                }
            }
        }

        private void OnAddPlayer(string key, Player player)
        {
            LSLog.Log("GameRoom OnAddPlayer: " + player.name + "\n" + JsonConvert.SerializeObject(player));
            // The callback runs before the player is added to users, so a subscriber that calls
            // GetUsers here will not see the new player yet.
            OnPublisherAddPlayer?.Invoke(player);
            users.Add(player);
        }

        private void OnRemovePlayer(string key, Player player)
        {
            LSLog.Log("GameRoom OnRemovePlayer: " + player.name + "\n" + JsonConvert.SerializeObject(player));
            // Subscribers receive only the session id. List.Remove drops the first element that is
            // equal to the player and does nothing if none is found.
            OnPublisherRemovePlayer?.Invoke(player.sessionId);
            users.Remove(player);
        }

        private void OnAddEntityHandler(string key, Entity entity)
        {
            LSLog.Log("OnAddEntityHandler: " + entity.id);
            OnPublisherAddEnity?.Invoke(entity);
        }

        private void OnRemoveEntityHandler(string key, Entity entity)
        {
            LSLog.Log("OnRemoveEntityHandler: " + entity.id + "\n" + JsonConvert.SerializeObject(entity));
            OnPublisherRemoveEnity?.Invoke(entity);
        }

        private void OnUpdateEntityHandler(string key, Entity entity)
        {
            LSLog.Log("OnUpdateEntityHandler: " + entity.id + "\n" + JsonConvert.SerializeObject(entity));
            OnPublisherUpdateEnity?.Invoke(entity);
        }
        private void OnUpdateAttributeHandler(string key, Attribute entity)
        {
            LSLog.Log("OnUpdateAttributeHandler: ");
        }
        private void OnAddRanking(string key, Player player)
        {
            LSLog.Log("OnAddRanking: " + key + "\n" + JsonConvert.SerializeObject(player));
        }

        /// <summary>
        /// Logs the ranking key and the player, then forwards the key and that player's session id
        /// to OnRankingChange.
        /// </summary>
        private void OnUpdateRanking(string key, Player player)
        {
            LSLog.Log("OnUpdateRanking: " + key + "\n" + JsonConvert.SerializeObject(player));
            OnRankingChange?.Invoke(key, player.sessionId);
        }

        private void OnPlayerLiked(LikeData res)
        {
            // The object is re-serialized so subscribers receive JSON text.
            string send = JsonConvert.SerializeObject(res);
            Debug.Log("OnPlayerLiked: " + send);
            onPlayerLiked?.Invoke(send);
        }

        private void OnFinishGame(string res)
        {
            Debug.LogError("OnFinishGame: " + res);
            // JsonUtility fills only the fields of ResultGame whose names match the JSON keys, and
            // leaves any other fields at their defaults.
            ResultGame resultGame = JsonUtility.FromJson<ResultGame>(res);
            OnPublisherFinishGame?.Invoke(resultGame);
        }

        private void OnUseItem(string res)
        {
            Debug.Log("OnUseItem: " + res);
            OnPublisherUseItem?.Invoke(res);
        }

        void OnLeaveRoom(int code)
        {
            var closeCodeEnum = WebSocketHelpers.ParseCloseCodeEnum(code);
            LSLog.Log($"ROOM : ON LEAVE =- Reason: {closeCodeEnum} ({code})");
            // A normal close skips all scene handling and only clears state below.
            if (code != (int)WebSocketCloseCode.Normal)
            {
                // Scene handling applies only when the active scene is named GameScene.
                if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "GameScene")
                {
                    // If a ResultScreen exists, a connection error dialog is shown through
                    // ErrorResolver. Otherwise Menu.InstanceLeave is called.
                    if (UnityEngine.Object.FindObjectOfType<ResultScreen>() != null)
                    {
                        Debug.Log("OnLeaveRoom back to top");
                        ErrorResolver.CallError("インターネットエラー", "インターネットに接続できません。\n接続状況をご確認ください。");
                    }
                    else
                    {
                        Debug.Log("OnLeaveGameRoom back to home");
                        Menu.InstanceLeave();
                    }
                }
            }
            users.Clear();
            // The token source is disposed only while the application is playing.
            if (UnityEngine.Application.isPlaying)
            {
                joinRoomCancellation?.Dispose();
            }
        }

        void OnError(int code, string message)
        {
            var closeCodeEnum = WebSocketHelpers.ParseCloseCodeEnum(code);
            LSLog.Log($"ROOM : ON ERROR =- Reason: {closeCodeEnum} ({code})");
        }

        public async UniTask JoinRoomAndSendDataAsync(RoomData room, Action onSuccess = null, Action<string> onError = null, bool isAutoChangeScene = true)
        {

            // A null room reports an error through onError and returns before currentRoom or
            // isAutoChangeScene is touched.
            if (room == null)
            {
                var errorMessage = "Room is null";
                Debug.LogError(errorMessage);
                onError?.Invoke(errorMessage);
                return;
            }

            LSLog.Log("Changing Room: " + room.name + ", id: " + room.roomId);

            this.isAutoChangeScene = isAutoChangeScene;
            currentRoom = room;

            // Join options sent with the request: an empty username and the language code "en".
            Dictionary<string, object> data = new Dictionary<string, object>()
            {
                { "username", "" },
                { "lang", "en" }
            };

            // If the requested room id equals the current one, no rejoin happens and onSuccess is
            // invoked at once.
            if (room.roomId != currentRoomId)
            {
                // Timeout makes the awaited task fail with a timeout exception if the join takes
                // longer than defaultTimeoutInSec seconds.
                await JoinRoomAsync(room, onSuccess, onError, data).Timeout(TimeSpan.FromSeconds(defaultTimeoutInSec));
            }
            else
            {
                onSuccess?.Invoke();
            }
        }

        public bool CheckIsLocalPlayer(string sessionId)
        {
            Debug.Log("CheckIsLocalPlayer: " + _room.SessionId);
            // Compares the given id with this client's own session id. Because Equals is called on
            // the argument, a null sessionId throws.
            return sessionId.Equals(_room.SessionId);
        }

        public string GetSessionId()
        {
            Debug.Log(_room.SessionId);
            return _room.SessionId;
        }

        public Geometry[] GetMapPoints()
        {
            // Parses the gameData JSON string again on every call and returns its geometryList.
            return JsonUtility.FromJson<GameData>(_room.State.gameData).geometryList;
        }
    }

    /// <summary>
    /// Describes a joinable room. Being serializable lets JsonUtility and Unity fill its public
    /// fields.
    /// </summary>
    [Serializable]
    public class RoomData
    {
        public int id;
        public string roomId;
        public string processId;
        public int clients;
        public int maxClients;
        public string name;
        public string createdAt;

        public RoomData()
        {

        }

        /// <summary>
        /// Sets every field except id, which is not a parameter and keeps its default of 0.
        /// </summary>
        public RoomData(string roomId, string processId, int clients, int maxClients, string name, string createdAt)
        {
            this.roomId = roomId;
            this.processId = processId;
            this.clients = clients;
            this.maxClients = maxClients;
            this.name = name;
            this.createdAt = createdAt;
        }
    }

    [Serializable]
    public class DedicatedAddress
    {
        public string ip;
        /// <summary>
        /// Held as a ushort, so the port is limited to the range 0 to 65535.
        /// </summary>
        public ushort port;
    }
}
