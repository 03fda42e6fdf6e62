// Stand-in for the game's Colyseus room server: the live-stream chat (LIVE_CHAT_ROOM, one room per liveId). It
// keeps the players and the messages: "sendChat" ({content}) appends a message from the sender to chatMessages.
using System.Diagnostics;
using Newtonsoft.Json.Linq;

namespace Colyseus.Server
{
    internal sealed class ChatRoomHandler : ServerRoom
    {
        const double MessageLifetimeMilliseconds = 60000;
        readonly Stopwatch clock = Stopwatch.StartNew();
        StateNode players, messages;

        public override string[] FilterBy => new[] { "liveId" };

        public override void OnCreate(JObject options)
        {
            var liveId = options["liveId"];
            CreateState()
                .Set("id", liveId != null && double.TryParse(liveId.ToString(), out var id) ? id : 0.0)
                .Set("chatMessages", messages = StateNode.Array())
                .Set("players", players = StateNode.Map());
        }

        public override void OnJoin(ServerClient client, JObject options)
        {
            players.Set(client.SessionId, StateNode.Object()
                .Set("sessionId", client.SessionId)
                .Set("userId", client.Number("userId"))
                .Set("name", client.Option("name") ?? "")
                .Set("iconId", client.Number("iconId"))
                .Set("iconUrl", client.Option("iconUrl") ?? ""));
        }

        public override void OnLeave(ServerClient client, bool consented) => players.Remove(client.SessionId);

        public override void OnMessage(ServerClient client, string type, JToken message)
        {
            if (type != "sendChat") return;
            var sender = players.Node(client.SessionId);
            var content = message is JObject o ? o.Value<string>("content") : message?.ToString();
            if (sender == null || string.IsNullOrEmpty(content)) return;
            var now = clock.Elapsed.TotalMilliseconds;
            messages.Push(StateNode.Object()
                .Set("sender", sender.Clone())
                .Set("content", content)
                .Set("sendTime", now)
                .Set("expiredTime", now + MessageLifetimeMilliseconds));
        }
    }
}
