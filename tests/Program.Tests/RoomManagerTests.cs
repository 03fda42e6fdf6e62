/*
 * Runs the world, lobby and game rooms through RoomManager on the player thread against the
 * in-process room server. Each test wires RoomManager's static ready callbacks and the room
 * events, connects, and reports through a TaskCompletionSource once the expected event arrives.
 * OnPlayer wraps PlayerLoop.Run and clears the three static ready callbacks afterwards, and tests
 * that shorten a server timing restore it in their own finally.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Colyseus;
using Colyseus.Server;
using jp.co.galvivio.Application.RoomManagement;
using UnityEngine.Host;
using Xunit;

namespace Program.Tests
{
    /// <summary>The rooms through RoomManager, as the screens use them, against the in-process room server,
    /// with the player loop running.</summary>
    public class RoomManagerTests
    {
        /// <summary>
        /// The callbacks are static, so they are cleared even when the test fails; otherwise a
        /// later test's connection could fire this test's handlers.
        /// </summary>
        static T OnPlayer<T>(System.Action<TaskCompletionSource<T>> start)
        {
            try { return PlayerLoop.Run(start); }
            finally
            {
                RoomManager.OnWorldRoomReady = null;
                RoomManager.OnLobbyRoomReady = null;
                RoomManager.OnGameRoomReady = null;
            }
        }

        [Fact]
        public void WorldRoomNotificationReachesTheWorldRoomEvent()
        {
            var (notification, onMainThread) = OnPlayer<(Notification, bool)>(done =>
            {
                // The handler records whether it ran on the engine's main thread, so the assertion
                // can check that notifications are delivered there.
                RoomManager.Instance.WorldRoom.OnRecivedNotification = n => done.TrySetResult((n, Engine.IsMainThread));
                // The server notification is sent only once the world room is ready, so the client
                // is joined before it arrives.
                RoomManager.OnWorldRoomReady = () => RoomServer.Notify("SHARE_RIDE_START", "{\"shareRideId\":3}");
                RoomManager.QuickConnect("WORLDROOM", null, Room.WORLD_ROOM);
            });
            Assert.Equal("SHARE_RIDE_START", notification.type);
            Assert.Equal("{\"shareRideId\":3}", notification.body);
            Assert.True(onMainThread);
        }

        [Fact]
        public void LobbyReadyLeadsToTheGameRoom()
        {
            var countdown = RoomServer.LobbyCountdownSeconds;
            // A two-second lobby countdown keeps the test under PlayerLoop's 20-second limit; the
            // old value is restored in the finally.
            RoomServer.LobbyCountdownSeconds = 2;
            try
            {
                var (created, joined) = OnPlayer<(string, string)>(done =>
                {
                    var options = new Dictionary<string, object> { { "userId", 5 } };
                    var lobby = RoomManager.Instance.LobbyRoom;
                    // After READY and the countdown the lobby reports the new game room's id; the
                    // client joins by that id and reports both the announced id and the joined
                    // room's id for comparison.
                    lobby.OnGameRoomCreated = roomId =>
                    {
                        RoomManager.OnGameRoomReady = () => done.TrySetResult((roomId, RoomManager.Instance.GameRoom.RoomID));
                        RoomManager.QuickConnectId(roomId, options, Room.GAME_ROOM);
                    };
                    // READY is sent only once the lobby room is ready.
                    RoomManager.OnLobbyRoomReady = () => lobby.Send("READY", new EmptyMsg());
                    RoomManager.QuickConnect("SHARE_RIDE_LOBBY_7", options, Room.LOBBY_ROOM);
                });
                Assert.False(string.IsNullOrEmpty(created));
                Assert.Equal(created, joined);
            }
            finally { RoomServer.LobbyCountdownSeconds = countdown; }
        }

        [Fact]
        public void GameRoomPositionsChangeTheRankingAndFinishEndsTheRace()
        {
            var delay = RoomServer.GameStartDelaySeconds;
            // A 0.2-second start delay so the race begins almost at once; restored in the finally.
            RoomServer.GameStartDelaySeconds = 0.2f;
            try
            {
                var (session, result) = OnPlayer<(string, ResultGame)>(async done =>
                {
                    // Another rider, already under way when we join.
                    var rival = await new ColyseusClient(RoomConfig.Room.mainRoomDomain).JoinOrCreate<GameRoomState>("RACE_9",
                        new Dictionary<string, object> { { "name", "rival" }, { "userId", 2 }, { "clientType", "PLAYER" } });
                    await rival.Send("READY");
                    await rival.Send("UPDATE_POSITION", new { speed = 20f });

                    var game = RoomManager.Instance.GameRoom;
                    game.OnRankingChange = (rank, sessionId) =>
                    {
                        // The rank arrives as a string; when it is "1" for this client's own
                        // session, FINISH is sent, which ends the race for this player.
                        if (rank == "1" && sessionId == game.GetSessionId()) game.Send(RoomConfig.SyncMessage.FINISH.ToString(), new EventFinishMatchingMsg(), null);
                    };
                    game.OnPublisherFinishGame = r => done.TrySetResult((game.GetSessionId(), r));
                    // Speed 100 is sent on ready, five times the rival's 20, so this player
                    // overtakes and the ranking change above fires.
                    RoomManager.OnGameRoomReady = () => game.Send(RoomConfig.SyncMessage.UPDATE_POSITION.ToString(), new { speed = 100f });
                    RoomManager.QuickConnect("RACE_9", new Dictionary<string, object> { { "name", "me" }, { "userId", 1 }, { "clientType", "PLAYER" } }, Room.GAME_ROOM);
                });
                // The finish result is expected to show rank 1 and a positive mileage.
                Assert.False(string.IsNullOrEmpty(session));
                Assert.Equal(1, result.ranking);
                Assert.True(result.mileages > 0);
            }
            finally { RoomServer.GameStartDelaySeconds = delay; }
        }
    }
}
