// Stand-in for the game's Colyseus room server: the world room (WORLDROOM). It lists the connected players and
// sends out notifications ("NOTIFICATION", {type, body}); one that arrives while nobody is here is held for the
// next client that joins. It announces each event and race of the host's schedule ({asset host}/world/schedule.json)
// RoomServer.AnnounceSecondsBefore its start.
using System;
using System.Globalization;
using System.Threading.Tasks;
using Newtonsoft.Json;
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
            RideCourse.Schedule().ContinueWith(t =>
            {
                foreach (var entry in t.Result)
                {
                    var start = DateTime.Parse((string)entry["startDate"], CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
                    var wait = start.AddSeconds(-RoomServer.AnnounceSecondsBefore) - DateTime.UtcNow;
                    Task.Delay(wait > TimeSpan.Zero ? wait : TimeSpan.Zero).ContinueWith(_ => RoomServer.Post(() =>
                    {
                        if (RoomServer.IsOpen(this))
                            Broadcast("NOTIFICATION", new JObject { ["type"] = entry["type"], ["body"] = entry["body"].ToString(Formatting.None) });
                    }));
                }
            });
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
