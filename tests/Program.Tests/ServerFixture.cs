using System;
using System.Collections.Generic;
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

        public ServerFixture()
        {
            if (!SpinWait.SpinUntil(() => !Engine.IsRunning, 10000)) throw new InvalidOperationException("a player is still running");
            Server = StandInServer.Start(0, line => { lock (log) log.Add(line); });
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
