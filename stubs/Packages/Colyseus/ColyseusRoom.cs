// Stand-in for the Colyseus SDK: ColyseusRoom<T>, a joined room. What the room server sends (messages, state
// changes, the close) waits in the room's inbox and is handed to the handlers on the main thread at the start of
// each frame, from the frame after the join returned, so handlers registered right after the join see everything
// (the whole state arrives first as adds). A room joined while no player loop runs gets its events at once.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using Colyseus.Schema;
using Colyseus.Server;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Host;

namespace Colyseus
{
    /// <summary>What the room server calls on a joined client; calls come from the server's thread.</summary>
    internal interface IClientLink
    {
        void Joined();
        void Message(string type, JToken payload);
        void State(IReadOnlyList<StateOp> ops);
        void Closed(int code);
        void Error(int code, string message);
    }

    /// <summary>An error answer to a join: no such room, or the connection failed.</summary>
    public class MatchMakeException : Exception
    {
        public int Code { get; }
        public MatchMakeException(int code, string message) : base(message) { Code = code; }
    }

    public class ColyseusRoom<T> : IClientLink where T : new()
    {
        readonly Dictionary<string, Action<JToken>> handlers = new Dictionary<string, Action<JToken>>();
        readonly ConcurrentQueue<Action> inbox = new ConcurrentQueue<Action>();
        readonly object dispatchGate = new object();
        object serverClient;
        volatile bool connected;
        volatile bool opened;
        bool onPlayerLoop;
        int openFrame;
        bool firstState = true;
        TaskCompletionSource<bool> leaving;

        public string Id { get; private set; }
        public string Name { get; private set; }
        public string SessionId { get; private set; }
        public T State { get; } = new T();

        public event Action OnJoin;
        public event Action<int> OnLeave;
        public event Action<int, string> OnError;
        public event Action<T, bool> OnStateChange;

        internal ColyseusRoom() { }

        /// <summary>Registers the handler for a message type (one per type; a later one replaces it).</summary>
        public void OnMessage<M>(string type, Action<M> handler) => handlers[type] = token => handler(Convert<M>(token));

        public Task Send(string type) => Send(type, null);

        public Task Send(string type, object message)
        {
            if (!connected)
            {
                Debug.LogWarning($"Room '{Name}' is not connected: '{type}' not sent");
                return Task.CompletedTask;
            }
            RoomServer.Send(serverClient, type, ToToken(message));
            return Task.CompletedTask;
        }

        /// <summary>Leaves the room; the task ends after OnLeave has run. A consented leave closes with code
        /// 1000 (Normal).</summary>
        public Task Leave(bool consented = true)
        {
            if (!connected) return Task.CompletedTask;
            if (leaving == null)
            {
                leaving = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
                RoomServer.Leave(serverClient, consented);
            }
            return leaving.Task;
        }

        internal void Open(JoinReply reply)
        {
            Id = reply.RoomId;
            Name = reply.RoomName;
            SessionId = reply.SessionId;
            serverClient = reply.Client;
            connected = true;
            onPlayerLoop = Engine.IsRunning;
            openFrame = onPlayerLoop ? Time.frameCount : -1;
            opened = true;
            if (onPlayerLoop) ClientDispatcher.Add(Dispatch);
            else Dispatch();
        }

        internal static JToken ToToken(object message) =>
            message == null ? null : message is JToken token ? token.DeepClone() : JToken.FromObject(message);

        static M Convert<M>(JToken token)
        {
            if (token == null || token.Type == JTokenType.Null) return default;
            if (typeof(M) == typeof(object) || typeof(M) == typeof(JToken)) return (M)(object)token;
            if (typeof(M) == typeof(string) && token.Type != JTokenType.String) return (M)(object)token.ToString(Formatting.None);
            return token.ToObject<M>();
        }

        void Enqueue(Action action)
        {
            inbox.Enqueue(action);
            // Without a player loop (the room was joined while none ran) events go out at once.
            if (opened && !onPlayerLoop) Dispatch();
        }

        /// <summary>Hands the waiting events to the handlers; the dispatcher calls it at the start of each frame.</summary>
        internal void Dispatch()
        {
            if (!opened || (onPlayerLoop && Time.frameCount <= openFrame)) return;
            lock (dispatchGate)
                while (inbox.TryDequeue(out var action))
                {
                    try { action(); }
                    catch (Exception e) { Debug.LogException(e); }
                }
        }

        void IClientLink.Joined() => Enqueue(() => OnJoin?.Invoke());

        void IClientLink.Message(string type, JToken payload) => Enqueue(() =>
        {
            if (handlers.TryGetValue(type, out var handler)) handler(payload);
            else Debug.LogWarning($"Room '{Name}': no OnMessage handler for '{type}'");
        });

        void IClientLink.State(IReadOnlyList<StateOp> ops) => Enqueue(() =>
        {
            Decoder.Apply(State, ops);
            var first = firstState;
            firstState = false;
            OnStateChange?.Invoke(State, first);
        });

        void IClientLink.Closed(int code)
        {
            connected = false;
            Enqueue(() =>
            {
                ClientDispatcher.Remove(Dispatch);
                try { OnLeave?.Invoke(code); }
                finally { leaving?.TrySetResult(true); }
            });
        }

        void IClientLink.Error(int code, string message) => Enqueue(() => OnError?.Invoke(code, message));
    }

    /// <summary>Runs the joined rooms' inboxes at the start of each frame (before Update).</summary>
    internal static class ClientDispatcher
    {
        static readonly List<Action> rooms = new List<Action>();

        static ClientDispatcher()
        {
            Engine.BeforeUpdate += Pump;
            Engine.Resetting += () => { lock (rooms) rooms.Clear(); };
        }

        public static void Add(Action dispatch) { lock (rooms) rooms.Add(dispatch); }
        public static void Remove(Action dispatch) { lock (rooms) rooms.Remove(dispatch); }

        static void Pump()
        {
            Action[] due;
            lock (rooms) due = rooms.ToArray();
            foreach (var dispatch in due) dispatch();
        }
    }
}
