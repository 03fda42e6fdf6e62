// Stand-in for the game's Colyseus room server, in process: matchmaking (join, create, join-or-create, join by
// id), one thread that runs every room's handlers and a 10 Hz tick, and the sending of each room's state changes
// after every step. The room a name opens: WORLDROOM, LIVE_CHAT_ROOM (one per liveId), SHARE_RIDE_LOBBY_<id>,
// VOICE_<name> and Room-<id> (a voice room that the voice host made); any other name is a game room.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using UnityEngine.Host;
using Debug = UnityEngine.Debug;

namespace Colyseus.Server
{
    internal enum JoinMethod { JoinOrCreate, Join, Create, JoinById }

    internal sealed class JoinReply
    {
        public string RoomId;
        public string RoomName;
        public string SessionId;
        public JObject State;
        public ServerClient Client;
    }

    public static class RoomServer
    {
        /// <summary>Seconds a share-ride lobby counts down before it opens the game room.</summary>
        public static float LobbyCountdownSeconds { get; set; } = 90f;

        /// <summary>Seconds from the first READY in a game room to the start of the race.</summary>
        public static float GameStartDelaySeconds { get; set; } = 10f;

        static string assetHost;

        /// <summary>
        /// The asset host the game rooms load their courses from ({host}/courses/<id>.json); by default the game's
        /// setting (assetDomain in StreamingAssets/ApiConfig.json).
        /// </summary>
        public static string AssetHost
        {
            get => assetHost ?? (assetHost = RideCourse.AssetHostSetting());
            set => assetHost = value;
        }

        static string voiceRoomsHost;

        /// <summary>
        /// The voice host's rooms ({host}/<id>): a voice room made there is "Room-<id>" here. By default the game's
        /// setting (roomsUrl in StreamingAssets/VoiceChatConfig.json).
        /// </summary>
        public static string VoiceRoomsHost
        {
            get => voiceRoomsHost ?? (voiceRoomsHost = RideCourse.Setting("VoiceChatConfig.json", "roomsUrl"));
            set => voiceRoomsHost = value;
        }

        static readonly System.Net.Http.HttpClient voiceHost = new System.Net.Http.HttpClient { Timeout = TimeSpan.FromSeconds(10) };

        /// <summary>Whether the voice host has made the voice room of that name ("Room-<id>").</summary>
        static bool MadeByVoiceHost(string name)
        {
            if (!name.StartsWith("Room-")) return false;
            try
            {
                return voiceHost.GetAsync(VoiceRoomsHost.TrimEnd('/') + "/" + name.Substring(5)).Result.IsSuccessStatusCode;
            }
            catch (Exception)
            {
                return false;
            }
        }

        const int TickMilliseconds = 100;
        static readonly object gate = new object();
        static readonly List<ServerRoom> rooms = new List<ServerRoom>();
        static readonly List<JObject> heldNotifications = new List<JObject>();
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static readonly System.Random random = new System.Random();
        static BlockingCollection<Action> work;
        static Thread thread;
        static Timer ticker;
        static double lastTick;

        static RoomServer()
        {
            Engine.Resetting += () => Post(Reset);
        }

        /// <summary>Hands a notification ({type, body}) to the world room: it is sent to every client there, or
        /// held until a client joins.</summary>
        public static void Notify(string type, string body) => Post(() =>
        {
            heldNotifications.Add(new JObject { ["type"] = type, ["body"] = body });
            foreach (var world in rooms.OfType<WorldRoomHandler>()) world.SendHeld();
        });

        internal static List<JObject> HeldNotifications => heldNotifications;

        /// <summary>Seconds before an event or race starts that the world room announces it (EVENT_OPEN, RACE_OPEN).</summary>
        public static double AnnounceSecondsBefore { get; set; } = 300;

        /// <summary>Whether the room is still open (a new run of the player closes every room).</summary>
        internal static bool IsOpen(ServerRoom room) => rooms.Contains(room);

        internal static void Post(Action action)
        {
            lock (gate)
            {
                if (thread == null)
                {
                    work = new BlockingCollection<Action>();
                    thread = new Thread(Loop) { IsBackground = true, Name = "room server" };
                    thread.Start();
                    lastTick = clock.Elapsed.TotalSeconds;
                    ticker = new Timer(_ => Post(Tick), null, TickMilliseconds, TickMilliseconds);
                }
            }
            work.Add(action);
        }

        static void Loop()
        {
            foreach (var action in work.GetConsumingEnumerable())
            {
                try { action(); }
                catch (Exception e) { Debug.LogException(e); }
                foreach (var room in rooms.ToList()) room.Flush();
            }
        }

        static void Tick()
        {
            var now = clock.Elapsed.TotalSeconds;
            var dt = (float)(now - lastTick);
            lastTick = now;
            foreach (var room in rooms.ToList())
            {
                try { room.OnTick(dt); }
                catch (Exception e) { Debug.LogException(e); }
                room.Age += dt;
                if (room.Clients.Count == 0 && (room.HadClients || room.Age > 60f)) rooms.Remove(room);
            }
        }

        /// <summary>A new run of the player starts: every room goes, without telling its clients.</summary>
        static void Reset()
        {
            rooms.Clear();
            heldNotifications.Clear();
        }

        internal static string NewId()
        {
            const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
            lock (random) return new string(Enumerable.Range(0, 9).Select(_ => chars[random.Next(chars.Length)]).ToArray());
        }

        static ServerRoom NewHandler(string name) =>
            name == "WORLDROOM" ? new WorldRoomHandler()
            : name == "LIVE_CHAT_ROOM" ? new ChatRoomHandler()
            : name.StartsWith("SHARE_RIDE_LOBBY_") ? new LobbyRoomHandler()
            : name.StartsWith("VOICE_") || name.StartsWith("Room-") ? new VoiceRoomHandler()
            : (ServerRoom)new GameRoomHandler();

        static ServerRoom Find(string name, JObject options) =>
            rooms.FirstOrDefault(r => r.RoomName == name
                && r.FilterBy.All(key => JToken.DeepEquals(r.CreateOptions[key], options[key])));

        static ServerRoom Create(string name, JObject options)
        {
            var room = NewHandler(name);
            room.RoomId = NewId();
            room.RoomName = name;
            room.CreateOptions = options;
            room.OnCreate(options);
            rooms.Add(room);
            return room;
        }

        /// <summary>The room of that name (created if there is none); used by the lobby to open the game room.</summary>
        internal static ServerRoom FindOrCreate(string name) => Find(name, new JObject()) ?? Create(name, new JObject());

        internal static Task<JoinReply> Join(JoinMethod method, string target, JObject options, IClientLink link)
        {
            var reply = new TaskCompletionSource<JoinReply>(TaskCreationOptions.RunContinuationsAsynchronously);
            Post(() =>
            {
                try
                {
                    ServerRoom room;
                    // A room is defined by its name: without one there is no room to make.
                    if (method != JoinMethod.JoinById && string.IsNullOrEmpty(target))
                        throw new MatchMakeException(4210, "provided room name \"\" not defined");
                    switch (method)
                    {
                        case JoinMethod.JoinById:
                            room = rooms.FirstOrDefault(r => r.RoomId == target)
                                ?? throw new MatchMakeException(4212, $"room \"{target}\" not found");
                            break;
                        case JoinMethod.Join:
                            room = Find(target, options) ?? (MadeByVoiceHost(target) ? Create(target, options) : null)
                                ?? throw new MatchMakeException(4212, "no rooms found with provided criteria");
                            break;
                        case JoinMethod.Create:
                            room = Create(target, options);
                            break;
                        default:
                            room = Find(target, options) ?? Create(target, options);
                            break;
                    }
                    var client = room.AddClient(link, options);
                    reply.SetResult(new JoinReply
                    {
                        RoomId = room.RoomId,
                        RoomName = room.RoomName,
                        SessionId = client.SessionId,
                        State = room.State?.ToJson(),
                        Client = client,
                    });
                }
                catch (Exception e) { reply.SetException(e); }
            });
            return reply.Task;
        }

        internal static void Send(object client, string type, JToken payload) => Post(() => ((ServerClient)client).Room.Receive((ServerClient)client, type, payload));

        internal static void Leave(object client, bool consented) => Post(() => ((ServerClient)client).Room.RemoveClient((ServerClient)client, consented));
    }
}
