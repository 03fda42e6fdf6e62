// Stand-in for the game's Colyseus room server: the share-ride lobby (SHARE_RIDE_LOBBY_<id>). It keeps the
// players and their readiness (GET_PLAYERS, READY, UNDO_READY answer with the whole map), announces joins and
// leaves, and counts down (COUNT_DOWN, in milliseconds, each second). At zero it opens the game room
// SHARE_RIDE_<id> and announces GAME_ROOM_CREATED with its id if anyone is ready, else GAME_CANCEL.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Colyseus.Server
{
    internal sealed class LobbyRoomHandler : ServerRoom
    {
        readonly List<string> order = new List<string>();
        readonly Dictionary<string, JObject> players = new Dictionary<string, JObject>();
        float remaining;
        int lastSecond = -1;
        bool ended;

        public override void OnCreate(JObject options) => remaining = RoomServer.LobbyCountdownSeconds;

        JObject PlayerMap() => new JObject(order.Select(id => new JProperty(id, players[id].DeepClone())));

        JObject CountDown() => new JObject { ["countDown"] = (int)Math.Ceiling(Math.Max(0f, remaining)) * 1000 };

        public override void OnJoin(ServerClient client, JObject options)
        {
            var player = new JObject { ["isReady"] = false, ["sessionId"] = client.SessionId, ["userId"] = (int)client.Number("userId") };
            order.Add(client.SessionId);
            players[client.SessionId] = player;
            Broadcast("PLAYER_JOIN", player);
            if (!ended) client.Send("COUNT_DOWN", CountDown());
        }

        public override void OnLeave(ServerClient client, bool consented)
        {
            if (!players.TryGetValue(client.SessionId, out var player)) return;
            order.Remove(client.SessionId);
            players.Remove(client.SessionId);
            Broadcast("PLAYER_LEAVE", player);
        }

        public override void OnMessage(ServerClient client, string type, JToken message)
        {
            switch (type)
            {
                case "GET_PLAYERS":
                    client.Send("GET_PLAYERS", PlayerMap());
                    break;
                case "READY":
                case "UNDO_READY":
                    players[client.SessionId]["isReady"] = type == "READY";
                    Broadcast(type, PlayerMap());
                    break;
            }
        }

        public override void OnTick(float deltaTime)
        {
            if (ended) return;
            remaining -= deltaTime;
            var second = (int)Math.Ceiling(Math.Max(0f, remaining));
            if (second != lastSecond)
            {
                lastSecond = second;
                Broadcast("COUNT_DOWN", CountDown());
            }
            if (remaining > 0) return;
            ended = true;
            if (players.Values.Any(p => (bool)p["isReady"]))
            {
                var game = RoomServer.FindOrCreate("SHARE_RIDE_" + RoomName.Substring("SHARE_RIDE_LOBBY_".Length));
                Broadcast("GAME_ROOM_CREATED", new JObject { ["roomId"] = game.RoomId });
            }
            else Broadcast("GAME_CANCEL", null);
        }
    }
}
