// Stand-in for the game's Colyseus room server: the base of a server room (its clients, its state, join, leave,
// messages and tick) and the server's view of one client.
using System;
using System.Collections.Generic;
using System.Linq;
using Colyseus.Schema;
using Newtonsoft.Json.Linq;
using Debug = UnityEngine.Debug;

namespace Colyseus.Server
{
    internal sealed class ServerClient
    {
        public ServerRoom Room { get; }
        public IClientLink Link { get; }
        public string SessionId { get; }
        public JObject Options { get; }

        public ServerClient(ServerRoom room, IClientLink link, string sessionId, JObject options)
        {
            Room = room;
            Link = link;
            SessionId = sessionId;
            Options = options ?? new JObject();
        }

        public string Option(string key) => Options[key]?.Type == JTokenType.Null ? null : Options[key]?.ToString();
        public double Number(string key) => Options[key] != null && double.TryParse(Options[key].ToString(), out var n) ? n : 0;

        public void Send(string type, object message) => Link.Message(type, ToToken(message));

        internal static JToken ToToken(object message) =>
            message == null ? null : message is JToken token ? token.DeepClone() : JToken.FromObject(message);
    }

    internal abstract class ServerRoom
    {
        readonly List<ServerClient> clients = new List<ServerClient>();
        readonly List<StateOp> pending = new List<StateOp>();

        public string RoomId { get; set; }
        public string RoomName { get; set; }
        public JObject CreateOptions { get; set; }
        public float Age { get; set; }
        public bool HadClients { get; private set; }
        public IReadOnlyList<ServerClient> Clients => clients;

        /// <summary>The synchronised state; null for a room without state.</summary>
        public StateNode State { get; private set; }

        /// <summary>Join options that must match for join-or-create to pick an existing room.</summary>
        public virtual string[] FilterBy => Array.Empty<string>();

        protected StateNode CreateState() => State = StateNode.Root(pending);

        public virtual void OnCreate(JObject options) { }
        public virtual void OnJoin(ServerClient client, JObject options) { }
        public virtual void OnLeave(ServerClient client, bool consented) { }
        public virtual void OnMessage(ServerClient client, string type, JToken message) { }
        public virtual void OnTick(float deltaTime) { }

        protected void Broadcast(string type, object message, ServerClient except = null)
        {
            foreach (var client in clients.ToList())
                if (client != except) client.Send(type, message);
        }

        protected ServerClient Client(string sessionId) => clients.FirstOrDefault(c => c.SessionId == sessionId);

        internal ServerClient AddClient(IClientLink link, JObject options)
        {
            Flush();
            var client = new ServerClient(this, link, RoomServer.NewId(), options);
            clients.Add(client);
            HadClients = true;
            link.Joined();
            OnJoin(client, client.Options);
            // The changes the join made go to the clients already here; the newcomer gets the whole state.
            Flush(client);
            if (State != null) link.State(State.SnapshotOps());
            return client;
        }

        internal void RemoveClient(ServerClient client, bool consented)
        {
            if (!clients.Remove(client)) return;
            OnLeave(client, consented);
            client.Link.Closed(consented ? 1000 : 1006);
        }

        internal void Receive(ServerClient client, string type, JToken message)
        {
            if (!clients.Contains(client)) return;
            try { OnMessage(client, type, message); }
            catch (Exception e)
            {
                Debug.LogException(e);
                client.Link.Error(1011, e.Message);
            }
        }

        /// <summary>Sends the state changes made since the last flush to the clients.</summary>
        internal void Flush(ServerClient except = null)
        {
            // Changes go out whenever Flush is called, which the room server does after each step
            // it runs. A Colyseus server room instead sends its state patches on a fixed patch
            // interval, 50 ms by default.
            if (pending.Count == 0) return;
            var batch = pending.ToList();
            pending.Clear();
            foreach (var client in clients)
                if (client != except) client.Link.State(batch);
        }
    }
}
