using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Colyseus;
using UniRx.Async;
using UnityEngine;

namespace jp.co.galvivio.Application.RoomManagement
{
    /// <summary>
    /// Base of the room wrappers: joins a room of the server at EndPoint, lets the subclass register its
    /// handlers on _room right after each join, and sends, leaves and reconnects.
    /// </summary>
    public abstract class RoomBase<TState> where TState : new()
    {
        public int defaultTimeoutInSec = 10;
        public int reconnectAttempts = 5;
        public float reconnectDelayInSec = 1f;

        protected ColyseusClient _client;
        protected ColyseusRoom<TState> _room;

        private bool isJoined;
        private string lastRoomId;
        private Dictionary<string, object> lastOptions;

        protected RoomBase(string endpoint)
        {
            EndPoint = endpoint;
        }

        public string EndPoint { get; set; }

        /// <summary>
        /// Id of the room currently joined, or null when not in a room.
        /// </summary>
        public string currentRoomId
        {
            get { return isJoined && _room != null ? _room.Id : null; }
        }

        /// <summary>
        /// Called after every successful join, with _room set to the new room.
        /// </summary>
        protected abstract void OnRegisterRoomHandlers();

        /// <summary>
        /// Joins the room of that name, creating it if there is none. Errors are logged and passed to onError.
        /// </summary>
        public async UniTask JoinRoomByNameAsync(string roomName, Action onSuccess = null, Action<string> onError = null, Dictionary<string, object> options = null)
        {
            await JoinAsync(client => client.JoinOrCreate<TState>(roomName, options), options, onSuccess, onError);
        }

        public async UniTask JoinRoomByIdAsync(string roomId, Action onSuccess = null, Action<string> onError = null, Dictionary<string, object> options = null)
        {
            await JoinAsync(client => client.JoinById<TState>(roomId, options), options, onSuccess, onError);
        }

        private async Task JoinAsync(Func<ColyseusClient, Task<ColyseusRoom<TState>>> join, Dictionary<string, object> options, Action onSuccess, Action<string> onError)
        {
            try
            {
                // A wrapper holds one room at a time: the previous one is left first.
                if (isJoined && _room != null)
                {
                    await _room.Leave(true);
                }
                _client = new ColyseusClient(EndPoint);
                var room = await join(_client);
                _room = room;
                isJoined = true;
                lastRoomId = room.Id;
                lastOptions = options;
                _room.OnLeave += code => { if (_room == room) isJoined = false; };
                OnRegisterRoomHandlers();
            }
            catch (Exception e)
            {
                Debug.LogError(GetType().Name + " join failed: " + e.Message);
                onError?.Invoke(e.Message);
                return;
            }
            onSuccess?.Invoke();
        }

        /// <summary>
        /// Sends a message to the room. The callbacks report whether it was handed to the connection.
        /// </summary>
        public async void Send(string type, object message = null, Action onSuccess = null, Action<string> onError = null)
        {
            if (!isJoined || _room == null)
            {
                var error = GetType().Name + " is not connected: " + type + " not sent";
                Debug.LogWarning(error);
                onError?.Invoke(error);
                return;
            }
            try
            {
                await _room.Send(type, message);
                onSuccess?.Invoke();
            }
            catch (Exception e)
            {
                Debug.LogError(GetType().Name + " send failed: " + e.Message);
                onError?.Invoke(e.Message);
            }
        }

        public async UniTask Leave(bool consented = true)
        {
            if (!isJoined || _room == null)
            {
                return;
            }
            await _room.Leave(consented);
        }

        /// <summary>
        /// Joins the last room again by its id, with the options of the last join.
        /// </summary>
        public virtual async Task Reconnect()
        {
            if (string.IsNullOrEmpty(lastRoomId))
            {
                throw new InvalidOperationException(GetType().Name + " has no room to reconnect to");
            }
            string error = null;
            await JoinRoomByIdAsync(lastRoomId, null, e => error = e, lastOptions);
            if (error != null)
            {
                throw new Exception(error);
            }
        }

        /// <summary>
        /// Tries Reconnect a few times, waiting longer after each failure, until it joins or the token is
        /// cancelled. Failures are only logged.
        /// </summary>
        protected async void SafeReconnect(CancellationToken cancellationToken = default)
        {
            for (int attempt = 1; attempt <= reconnectAttempts; attempt++)
            {
                try
                {
                    await Task.Delay(TimeSpan.FromSeconds(reconnectDelayInSec * attempt), cancellationToken);
                    await Reconnect();
                    if (isJoined)
                    {
                        return;
                    }
                }
                catch (OperationCanceledException)
                {
                    return;
                }
                catch (Exception e)
                {
                    Debug.LogWarning(GetType().Name + " reconnect " + attempt + " failed: " + e.Message);
                }
            }
        }

        /// <summary>
        /// Joins the room a RoomData names, by its id.
        /// </summary>
        public async UniTask JoinRoomAsync(RoomData room, Action onSuccess = null, Action<string> onError = null, Dictionary<string, object> options = null)
        {
            await JoinRoomByIdAsync(room.roomId, onSuccess, onError, options);
        }
    }
}
