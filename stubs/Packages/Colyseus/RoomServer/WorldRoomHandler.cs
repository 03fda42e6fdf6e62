// Stand-in for the game's Colyseus room server: the world room (WORLDROOM). It lists the connected players and
// sends out notifications ("NOTIFICATION", {type, body}); one that arrives while nobody is here is held for the
// next client that joins.
using Newtonsoft.Json.Linq;

namespace Colyseus.Server
{
    internal sealed class WorldRoomHandler : ServerRoom
    {
        StateNode players;

        public override void OnCreate(JObject options)
        {
            CreateState()
                .Set("id", RoomId)
                .Set("name", RoomName)
                .Set("players", players = StateNode.Map());
        }

        public override void OnJoin(ServerClient client, JObject options)
        {
            players.Set(client.SessionId, StateNode.Object()
                .Set("userId", client.Number("userId"))
                .Set("state", "online")
                .Set("name", client.Option("name") ?? "")
                .Set("sessionId", client.SessionId)
                .Set("type", "player"));
            SendHeld();
        }

        public override void OnLeave(ServerClient client, bool consented) => players.Remove(client.SessionId);

        /// <summary>Sends the held notifications to everyone here, if anyone is.</summary>
        public void SendHeld()
        {
            if (Clients.Count == 0) return;
            foreach (var notification in RoomServer.HeldNotifications) Broadcast("NOTIFICATION", notification);
            RoomServer.HeldNotifications.Clear();
        }
    }
}
