// Stand-in for the game's Colyseus room server: the game room (RACE_<course>, EVENT_<course>, TRAINING_<course>_<user>,
// SHARE_RIDE_<ride>, VR_<course>, ...). The course is the one of the join option "courseId", else the one the room's
// name begins with (a share ride's name holds the ride's id: its course comes from the option or from the ride that
// the host keeps, {asset host}/share-rides/<id>.json); the room loads it
// from the asset host (RideCourse) and sends its route as gameData (empty until then). Players and spectators are
// added to the state from the join options (clientType SPECTATOR makes a spectator); the option "ghosts" ([{name,
// time (ms to ride the course), iconUrl}]) adds a ghost rider per entry, owned by the joining user, that rides the
// course in that time. The first READY starts the wait (waitingTime, in milliseconds: the whole wait until then) and
// then the race (isRacing); START starts it at once. UPDATE_POSITION carries a rider's speed (km/h) and readings;
// while racing the room moves each rider on by its speed along the route (distance, indexRoad, videoTime, position),
// ranks the riders by distance (finished riders first, in finishing order) into `ranking` ("1", "2", ... to a copy of
// the rider) and each rider's rank. A rider that reaches the course's length has finished: its state is "finish", it
// gets its result (FINISH) and everyone hears of it (MESSAGE PLAYER_FINISH); FINISH from a rider ends its race where
// it is, the same way. CREATE_ENTITY and UPDATE_ENTITY keep the riders' entities. LIKE_PLAYER, LIVECHAT, MESSAGE,
// CUTIN and TOAST are relayed to everyone, item to everyone else. In race and event rooms a speed challenge runs
// during the race (CHALLENGE_START to all, CHALLENGE_COMPLETE to each rider).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Colyseus.Server
{
    internal sealed class GameRoomHandler : ServerRoom
    {
        const float ChallengeStartsAfter = 10f;
        const float ChallengeLength = 30f;
        const int ChallengeTarget = 20;

        StateNode players, entities, ranking, spectators;
        readonly Dictionary<string, string> entityOwners = new Dictionary<string, string>();
        readonly List<string> finishOrder = new List<string>();
        readonly Dictionary<string, double> challengeSpeedTime = new Dictionary<string, double>();
        readonly Dictionary<string, double> ghostSpeeds = new Dictionary<string, double>();
        readonly HashSet<double> ghostOwners = new HashSet<double>();
        bool waiting, racing, hasChallenge, challengeStarted, challengeEnded, loading;
        float waitLeft, raceTime, challengeTime;
        int courseId;
        RideCourse course;

        public override void OnCreate(JObject options)
        {
            var match = Regex.Match(RoomName, @"^([A-Z_]*?)_?(\d+)(?:_\d+)*$");
            var mode = match.Success ? match.Groups[1].Value : RoomName;
            courseId = options["courseId"] != null && int.TryParse(options["courseId"].ToString(), out var id) ? id
                : match.Success && mode != "SHARE_RIDE" ? int.Parse(match.Groups[2].Value) : 0;
            hasChallenge = mode == "RACE" || mode == "EVENT";
            CreateState()
                .Set("id", courseId)
                .Set("hostId", 0)
                .Set("name", RoomName)
                .Set("mode", mode)
                .Set("startDate", "")
                .Set("isRacing", false)
                .Set("players", players = StateNode.Map())
                .Set("entities", entities = StateNode.Map())
                .Set("ranking", ranking = StateNode.Map())
                .Set("gameData", "")
                .Set("serverTime", 0.0)
                .Set("waitingTime", Math.Round(RoomServer.GameStartDelaySeconds * 1000.0))
                .Set("spectators", spectators = StateNode.Map());
            LoadCourse();
            if (courseId == 0 && mode == "SHARE_RIDE")
                RideCourse.ShareRideCourse(int.Parse(match.Groups[2].Value)).ContinueWith(t => RoomServer.Post(() =>
                {
                    if (courseId != 0 || t.Result == 0) return;
                    courseId = t.Result;
                    LoadCourse();
                }));
        }

        /// <summary>Loads the room's course once its id is known; its route becomes the gameData.</summary>
        void LoadCourse()
        {
            if (courseId == 0 || course != null || loading) return;
            loading = true;
            var id = courseId;
            State.Set("id", id);
            RideCourse.Load(id).ContinueWith(t => RoomServer.Post(() =>
            {
                loading = false;
                course = t.Result;
                if (course != null) State.Set("gameData", course.GameData());
            }));
        }

        static StateNode Vector() => StateNode.Object().Set("x", 0.0).Set("y", 0.0).Set("z", 0.0);

        public override void OnJoin(ServerClient client, JObject options)
        {
            var name = client.Option("name") ?? "";
            if (string.Equals(client.Option("clientType"), "SPECTATOR", StringComparison.OrdinalIgnoreCase))
            {
                spectators.Set(client.SessionId, StateNode.Object().Set("name", name).Set("sessionId", client.SessionId));
                return;
            }
            var userId = client.Number("userId");
            var player = StateNode.Object()
                .Set("userId", userId).Set("state", racing ? "playing" : "waiting").Set("name", name)
                .Set("sessionId", client.SessionId).Set("speed", 0.0).Set("indexRoad", 0).Set("videoTime", 0.0)
                .Set("distance", 0.0).Set("offset", 0.0).Set("power", 0.0).Set("rank", players.Count + 1)
                .Set("calories", 0.0).Set("time", 0.0).Set("cadence", 0.0).Set("heartRate", 0.0)
                .Set("lacticAcid", 0.0).Set("powerMax", 0.0).Set("speedMax", 0.0).Set("pwr", 0.0)
                .Set("type", "player").Set("owner", userId)
                .Set("position", Vector()).Set("rotation", Vector())
                .Set("iconId", client.Number("iconId")).Set("iconUrl", client.Option("iconUrl") ?? "");
            players.Set(client.SessionId, player);
            if (State.Number("hostId") == 0) State.Set("hostId", (int)userId);
            if (courseId == 0 && int.TryParse(client.Option("courseId"), out var id))
            {
                courseId = id;
                LoadCourse();
            }
            if (options["ghosts"] is JArray ghosts && ghostOwners.Add(userId))
                foreach (var ghost in ghosts.OfType<JObject>()) AddGhost(ghost, userId);
            Rank();
        }

        /// <summary>A ghost rider: it rides the course at the pace of its time (ms), from the start of the race.</summary>
        void AddGhost(JObject ghost, double owner)
        {
            var sessionId = "ghost_" + RoomServer.NewId();
            var time = ghost.Value<double?>("time") ?? 0;
            ghostSpeeds[sessionId] = time;
            var player = StateNode.Object()
                .Set("userId", ghost.Value<double?>("userId") ?? 0).Set("state", racing ? "playing" : "ready")
                .Set("name", ghost.Value<string>("name") ?? "ghost").Set("sessionId", sessionId).Set("speed", 0.0)
                .Set("indexRoad", 0).Set("videoTime", 0.0).Set("distance", 0.0).Set("offset", 0.0).Set("power", 0.0)
                .Set("rank", players.Count + 1).Set("calories", 0.0).Set("time", 0.0).Set("cadence", 0.0)
                .Set("heartRate", 0.0).Set("lacticAcid", 0.0).Set("powerMax", 0.0).Set("speedMax", 0.0).Set("pwr", 0.0)
                .Set("type", "ghost").Set("owner", owner)
                .Set("position", Vector()).Set("rotation", Vector())
                .Set("iconId", ghost.Value<double?>("iconId") ?? 0).Set("iconUrl", ghost.Value<string>("iconUrl") ?? "");
            players.Set(sessionId, player);
        }

        public override void OnLeave(ServerClient client, bool consented)
        {
            spectators.Remove(client.SessionId);
            var leaver = players.Node(client.SessionId);
            if (leaver != null)
                foreach (var ghost in players.Items.Where(p => p.Text("type") == "ghost" && p.Number("owner") == leaver.Number("userId")).ToList())
                {
                    ghostSpeeds.Remove(ghost.Text("sessionId"));
                    players.Remove(ghost.Text("sessionId"));
                }
            players.Remove(client.SessionId);
            foreach (var entity in entityOwners.Where(e => e.Value == client.SessionId).Select(e => e.Key).ToList())
            {
                entities.Remove(entity);
                entityOwners.Remove(entity);
            }
            Rank();
        }

        public override void OnMessage(ServerClient client, string type, JToken message)
        {
            var player = players.Node(client.SessionId);
            switch (type)
            {
                case "READY":
                    if (player != null && !racing) player.Set("state", "ready");
                    if (!racing && !waiting)
                    {
                        waiting = true;
                        waitLeft = RoomServer.GameStartDelaySeconds;
                        State.Set("waitingTime", Math.Round(waitLeft * 1000.0));
                        if (waitLeft <= 0) StartRace();
                    }
                    break;
                case "START":
                    if (!racing) StartRace();
                    break;
                case "UPDATE_POSITION":
                    if (player != null && message is JObject stats) Update(player, stats);
                    break;
                case "CREATE_ENTITY":
                case "UPDATE_ENTITY":
                    if (message is JObject entity) SetEntity(client, entity);
                    break;
                case "FINISH":
                    if (player != null) Finish(player);
                    break;
                case "LIKE_PLAYER":
                    Broadcast(type, new JObject
                    {
                        ["from"] = new JObject { ["sessionId"] = client.SessionId },
                        ["to"] = new JObject { ["sessionId"] = message?["sessionId"] },
                        ["likeAt"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
                    });
                    break;
                case "item":
                    Broadcast(type, message, client);
                    break;
                case "LIVECHAT":
                case "MESSAGE":
                case "CUTIN":
                case "TOAST":
                    Broadcast(type, message);
                    break;
            }
        }

        void StartRace()
        {
            waiting = false;
            racing = true;
            State.Set("waitingTime", 0.0).Set("isRacing", true).Set("startDate", DateTime.UtcNow.ToString("o"));
            foreach (var p in players.Items)
                if (p.Text("state") != "finish") p.Set("state", "playing");
        }

        static readonly string[] Readings = { "speed", "power", "calories", "cadence", "heartRate", "lacticAcid", "pwr" };

        static void Update(StateNode player, JObject stats)
        {
            foreach (var key in Readings)
                if (stats[key] != null && stats[key].Type != JTokenType.Null) player.Set(key, stats[key].Value<double>());
            player.Set("speedMax", Math.Max(player.Number("speedMax"), player.Number("speed")));
            player.Set("powerMax", Math.Max(player.Number("powerMax"), player.Number("power")));
            if (stats["rotation"] is JObject rotation)
                foreach (var axis in new[] { "x", "y", "z" })
                    if (rotation[axis] != null) player.Node("rotation").Set(axis, rotation[axis].Value<double>());
        }

        void SetEntity(ServerClient client, JObject message)
        {
            var id = message.Value<string>("id");
            if (string.IsNullOrEmpty(id)) return;
            var entity = entities.Node(id);
            if (entity == null)
            {
                entity = StateNode.Object().Set("id", id).Set("type", message.Value<string>("type") ?? "").Set("attributes", StateNode.Map());
                entities.Set(id, entity);
                entityOwners[id] = client.SessionId;
            }
            if (!(message["attributes"] is JObject attributes)) return;
            var map = entity.Node("attributes");
            foreach (var a in attributes.Properties())
            {
                var dataType = a.Value.Value<string>("dataType") ?? "";
                var dataValue = a.Value.Value<string>("dataValue") ?? "";
                var attribute = map.Node(a.Name);
                if (attribute == null) map.Set(a.Name, StateNode.Object().Set("dataType", dataType).Set("dataValue", dataValue));
                else attribute.Set("dataType", dataType).Set("dataValue", dataValue);
            }
        }

        /// <summary>Ends a rider's race where it is: its result goes to its client, the news of it to everyone.</summary>
        void Finish(StateNode player)
        {
            var sessionId = player.Text("sessionId");
            if (player.Text("state") != "finish")
            {
                player.Set("state", "finish").Set("speed", 0.0);
                finishOrder.Add(sessionId);
                Rank();
                Broadcast("MESSAGE", new JObject { ["type"] = "PLAYER_FINISH", ["data"] = player.ToJson() });
            }
            var result = new JObject
            {
                ["userId"] = (int)player.Number("userId"),
                ["courseId"] = courseId,
                ["ranking"] = (int)player.Number("rank"),
                ["time"] = player.Number("time"),
                ["calories"] = player.Number("calories"),
                ["mileages"] = player.Number("distance"),
            };
            Client(sessionId)?.Send("FINISH", result.ToString(Formatting.None));
        }

        /// <summary>Ranks the riders: finished ones in finishing order, then the others by distance.</summary>
        void Rank()
        {
            var order = players.Items
                .OrderBy(p => finishOrder.Contains(p.Text("sessionId")) ? finishOrder.IndexOf(p.Text("sessionId")) : int.MaxValue)
                .ThenByDescending(p => p.Number("distance"))
                .ToList();
            for (var i = 0; i < order.Count; i++)
            {
                var key = (i + 1).ToString();
                order[i].Set("rank", i + 1);
                if (ranking.Node(key)?.Text("sessionId") != order[i].Text("sessionId")) ranking.Set(key, order[i].Clone());
            }
            foreach (var key in ranking.Keys.Where(k => int.Parse(k) > order.Count)) ranking.Remove(key);
        }

        public override void OnTick(float deltaTime)
        {
            if (waiting)
            {
                waitLeft -= deltaTime;
                State.Set("waitingTime", Math.Round(Math.Max(0f, waitLeft) * 1000.0));
                if (waitLeft <= 0) StartRace();
                return;
            }
            if (!racing) return;
            raceTime += deltaTime;
            State.Set("serverTime", Math.Round(raceTime * 1000.0));
            foreach (var p in players.Items.Where(p => p.Text("state") == "playing").ToList())
            {
                if (ghostSpeeds.TryGetValue(p.Text("sessionId"), out var ghostTime))
                    p.Set("speed", course != null && ghostTime > 0 ? Math.Round(course.Length / (ghostTime / 1000.0) * 3.6, 2) : 0.0);
                var distance = p.Number("distance") + p.Number("speed") / 3.6 * deltaTime;
                if (course != null && course.Length > 0) distance = Math.Min(distance, course.Length);
                p.Set("distance", distance).Set("time", Math.Round(raceTime * 1000.0));
                Place(p, distance);
                if (course != null && course.Length > 0 && distance >= course.Length) Finish(p);
            }
            Rank();
            if (hasChallenge) Challenge(deltaTime);
        }

        /// <summary>Puts a rider on the route at its distance: the point passed last, the video time and the place.</summary>
        void Place(StateNode player, double distance)
        {
            if (course == null)
            {
                player.Node("position").Set("z", distance);
                return;
            }
            var (index, videoTime, x, y, z) = course.At(distance);
            player.Set("indexRoad", index).Set("videoTime", Math.Round(videoTime, 3));
            player.Node("position").Set("x", Math.Round(x, 3)).Set("y", Math.Round(y, 3)).Set("z", Math.Round(z, 3));
        }

        /// <summary>One average-speed challenge: it starts a while into the race and is judged per rider at its end.</summary>
        void Challenge(float deltaTime)
        {
            if (challengeEnded) return;
            if (!challengeStarted)
            {
                if (raceTime < ChallengeStartsAfter) return;
                challengeStarted = true;
                Broadcast("CHALLENGE_START", new JObject
                {
                    ["id"] = 1, ["courseId"] = courseId, ["name"] = $"平均速度{ChallengeTarget}km/h", ["field"] = "speed",
                    ["target"] = ChallengeTarget, ["startTime"] = (int)raceTime, ["endTime"] = (int)(raceTime + ChallengeLength),
                    ["calculatorMethod"] = "AVARAGE", ["length"] = null, ["point"] = null,
                });
                return;
            }
            challengeTime += deltaTime;
            foreach (var p in players.Items)
            {
                var id = p.Text("sessionId");
                challengeSpeedTime[id] = (challengeSpeedTime.TryGetValue(id, out var sum) ? sum : 0) + p.Number("speed") * deltaTime;
            }
            if (challengeTime < ChallengeLength) return;
            challengeEnded = true;
            foreach (var client in Clients)
                if (players.Has(client.SessionId))
                {
                    var average = (challengeSpeedTime.TryGetValue(client.SessionId, out var sum) ? sum : 0) / challengeTime;
                    client.Send("CHALLENGE_COMPLETE", new JObject { ["challengeId"] = 1, ["isSuccess"] = average >= ChallengeTarget });
                }
        }
    }
}
