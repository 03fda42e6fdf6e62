using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using Networking;
using StandIn.Server;
using UnityEngine.Host;

namespace Program.Tests
{
    /// <summary>
    /// The stand-in server started in-process on a free loopback port, with the game's Api config and the room server pointed at it and
    /// nobody logged in. Dispose stops it and puts the config back. Use: <c>using var server = new ServerFixture();</c>
    /// The Api calls are awaited off the player loop (the UniTask stand-in's timer runs their waits), so a player that
    /// an earlier test left running must have stopped first: its loop would take the waits and drop them on quitting.
    /// </summary>
    public sealed class ServerFixture : IDisposable
    {
        readonly IRequestConfig previous = Api.Config;
        readonly List<string> log = new List<string>();

        public StandInServer Server { get; }

        /// <summary>The lines the server printed (mailed tokens, uploads, ...).</summary>
        public IReadOnlyList<string> Log { get { lock (log) return log.ToArray(); } }

        /// <param name="changeSeed">When given, the server starts from a copy of the seed that it changes first.</param>
        public ServerFixture(Action<JsonNode> changeSeed = null)
        {
            if (!SpinWait.SpinUntil(() => !Engine.IsRunning, 10000)) throw new InvalidOperationException("a player is still running");
            var args = new List<string> { "--urls", "http://127.0.0.1:0" };
            if (changeSeed != null)
            {
                var seed = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.json")));
                changeSeed(seed);
                var file = Path.Combine(Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "program-tests")).FullName, Guid.NewGuid().ToString("N") + ".json");
                File.WriteAllText(file, seed.ToJsonString());
                args.AddRange(new[] { "--seed", file });
            }
            Server = StandInServer.Start(args.ToArray(), line => { lock (log) log.Add(line); });
            Api.Config = new ApiConfig { Domain = Server.Url };
            // The room server's hosts too: the courses (and share rides' courses) and the voice rooms.
            Colyseus.Server.RoomServer.AssetHost = Server.Url + "assets";
            Colyseus.Server.RoomServer.VoiceRoomsHost = Server.Url + "voice/rooms";
            RuntimeData.user = null;
        }

        /// <summary>Logs in as a seeded user, as the login screen does; fails the test if the server refuses.</summary>
        public async Task Login(string email = "rider@example.com", string password = "password1")
        {
            var (ok, message) = await Api.Auth.Login(new PostLoginRequest.PostObject { Email = email, Password = password });
            if (!ok) throw new InvalidOperationException("login failed: " + message);
        }

        public void Dispose()
        {
            Api.Config = previous;
            Colyseus.Server.RoomServer.AssetHost = null;
            Colyseus.Server.RoomServer.VoiceRoomsHost = null;
            RuntimeData.user = null;
            Server.Dispose();
        }
    }
}
