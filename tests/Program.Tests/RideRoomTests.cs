/*
 * Checks the game room's ranking and finish rules by driving RoomManager on the player's own
 * thread through PlayerLoop, while extra riders join as separate Colyseus clients. TestCourses
 * starts an in-process server that serves generated straight courses from a temporary directory,
 * points Api.Config and RoomServer.AssetHost at it, and restores both on Dispose. Each test sets
 * RoomManager.OnGameRoomReady before calling QuickConnect, so the ready handler can send START and
 * positions and then report through the TaskCompletionSource. OnPlayer clears that static hook
 * afterwards so it cannot fire in a later test's room.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Colyseus;
using Colyseus.Server;
using jp.co.galvivio.Application.RoomManagement;
using Newtonsoft.Json.Linq;
using StandIn.Server;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// A course of the tests on an asset host of their own: the stand-in server, started in-process with the game's
    /// Api config and the room server's asset host pointed at it, serving only the tests' courses. Dispose puts both
    /// back.
    /// </summary>
    public sealed class TestCourses : IDisposable
    {
        /// <summary>
        /// Captured when the instance is built, so Dispose can restore whatever config was in
        /// effect before this one replaced it.
        /// </summary>
        readonly Networking.IRequestConfig previousConfig = Networking.Api.Config;
        /// <summary>
        /// A GUID per instance, so course files from one instance never overwrite those of another.
        /// </summary>
        readonly string assets = Path.Combine(Path.GetTempPath(), "program-tests", "assets-" + Guid.NewGuid().ToString("N"));

        public StandInServer Server { get; }

        /// <summary>A straight course of that many metres, a point at least every 50 m, its video a second per 10 m.</summary>
        public static string Course(int id, float length, string name = "テストコース")
        {
            var points = new JArray();
            // Each segment is at most 50 m long: a 60 m course gives ceil(1.2) = 2 segments, so 3
            // points.
            var segments = (int)Math.Ceiling(length / 50);
            for (var i = 0; i <= segments; i++)
            {
                // Points are spread evenly: for 60 m they fall at 0, 30 and 60 m, with VideoTime
                // 0, 3 and 6 s, and altitude rising 1 m per 50 m.
                var d = length * i / segments;
                points.Add(new JObject
                {
                    ["Latitude"] = 35.46 + d / 111319.49, ["Longitude"] = 138.72, ["Altitude"] = 100 + d / 50,
                    ["Distance"] = d, ["VideoTime"] = d / 10,
                });
            }
            return new JObject
            {
                ["CourseInfo"] = new JObject
                {
                    ["_id"] = id.ToString(), ["Name"] = name, ["Overview"] = "まっすぐな道", ["StreamVideo"] = "/assets/video/test.mp4",
                    ["Length"] = length, ["RoadWidth"] = 6, ["isRace360"] = false, ["GeometryList"] = points,
                },
            }.ToString();
        }

        public TestCourses(params (int id, float length)[] courses)
        {
            Directory.CreateDirectory(Path.Combine(assets, "courses"));
            foreach (var (id, length) in courses)
            {
                File.WriteAllText(Path.Combine(assets, "courses", id + ".json"), Course(id, length));
            }
            // Port 0 lets the OS pick a free port, and Server.Url reports the one chosen; the
            // server's log lines are discarded.
            Server = StandInServer.Start(new[] { "--urls", "http://127.0.0.1:0", "--assets", assets }, _ => { });
            // Set only after Start, because the URL is not known until the server is listening.
            Networking.Api.Config = new Networking.ApiConfig { Domain = Server.Url };
            RoomServer.AssetHost = Server.Url + "assets";
        }

        public void Dispose()
        {
            // Restores state in reverse order, and the server is stopped last, once nothing points
            // at it any more.
            RoomServer.AssetHost = null;
            Networking.Api.Config = previousConfig;
            Server.Dispose();
        }
    }

    /// <summary>The game room's rules a ride rests on, through RoomManager as the ride uses it, against the in-process
    /// room server: the riders' ranking by distance, and the finish at the course's length.</summary>
    public class RideRoomTests
    {
        static async Task<ColyseusRoom<GameRoomState>> Rider(string room, int userId, float speed)
        {
            // Each rider is its own client with its own connection, joining or creating the same
            // named room as the player.
            var rider = await new ColyseusClient(RoomConfig.Room.mainRoomDomain).JoinOrCreate<GameRoomState>(room,
                new Dictionary<string, object> { { "name", "rider" + userId }, { "userId", userId }, { "clientType", "PLAYER" } });
            // A single position update sets the speed that this rider keeps moving at for the rest
            // of the test.
            await rider.Send("UPDATE_POSITION", new { speed });
            return rider;
        }

        static T OnPlayer<T>(Action<TaskCompletionSource<T>> start)
        {
            // The finally block runs even when PlayerLoop's assertions fail, so a stale hook is
            // never left behind.
            try { return PlayerLoop.Run(start); }
            finally { RoomManager.OnGameRoomReady = null; }
        }

        [Fact]
        public void RidersAreRankedByDistanceWithTheFinishedFirst()
        {
            var (byDistance, finishedFirst) = OnPlayer<(string[], string[])>(async done =>
            {
                // Awaited in turn, so both riders are already in the room before the player's own
                // client connects.
                var fast = await Rider("RACE_901", 2, 60);
                var slow = await Rider("RACE_901", 3, 10);
                var game = RoomManager.Instance.GameRoom;
                // A lower rank value means a better place, so ascending order puts first place at
                // the front.
                string[] Order() => game.GetUsers().OrderBy(p => p.rank).Select(p => p.name).ToArray();
                RoomManager.OnGameRoomReady = async () =>
                {
                    // At 30, "me" sits between rider2 at 60 and rider3 at 10, which gives the
                    // expected order rider2, me, rider3.
                    game.Send(RoomConfig.SyncMessage.UPDATE_POSITION.ToString(), new { speed = 30f });
                    game.Send(RoomConfig.SyncMessage.START.ToString(), true);
                    // 1.5 s of riding lets the three distances pull apart enough to decide the
                    // ranking.
                    await Task.Delay(1500);
                    var first = Order();
                    // The slowest rider stops where it is: finished riders come before the others.
                    await slow.Send("FINISH");
                    await Task.Delay(500);
                    done.TrySetResult((first, Order()));
                };
                // Called only after the hook is in place, so the ready event cannot arrive before
                // there is a handler for it.
                RoomManager.QuickConnect("RACE_901", new Dictionary<string, object> { { "name", "me" }, { "userId", 1 }, { "clientType", "PLAYER" } }, Room.GAME_ROOM);
            });
            Assert.Equal(new[] { "rider2", "me", "rider3" }, byDistance);
            Assert.Equal(new[] { "rider3", "rider2", "me" }, finishedFirst);
        }

        [Fact]
        public void ARiderFinishesAtTheCoursesLength()
        {
            // The room name TRAINING_902_1 carries the same id 902 as this course, which
            // result.courseId checks below.
            using var courses = new TestCourses((902, 60));
            var (result, me, rival) = OnPlayer<(ResultGame, jp.co.galvivio.Application.RoomManagement.Player, jp.co.galvivio.Application.RoomManagement.Player)>(async done =>
            {
                // At speed 5 this rider covers far less than 60 m in the time "me" needs at 80, so
                // it is still playing when the result arrives.
                var slow = await Rider("TRAINING_902_1", 2, 5);
                var game = RoomManager.Instance.GameRoom;
                game.OnPublisherFinishGame = r =>
                {
                    var users = game.GetUsers();
                    // Users are read inside the finish handler, so both players' state is captured
                    // as it stands at that moment.
                    done.TrySetResult((r, users.First(p => p.name == "me"), users.First(p => p.name == "rider2")));
                };
                RoomManager.OnGameRoomReady = () =>
                {
                    game.Send(RoomConfig.SyncMessage.START.ToString(), true);
                    game.Send(RoomConfig.SyncMessage.UPDATE_POSITION.ToString(), new { speed = 80f });
                };
                RoomManager.QuickConnect("TRAINING_902_1", new Dictionary<string, object> { { "name", "me" }, { "userId", 1 }, { "clientType", "PLAYER" } }, Room.GAME_ROOM);
            });
            // The result comes when the course's 60 m are ridden, not before and not past them.
            Assert.Equal(60, result.mileages);
            Assert.Equal(902, result.courseId);
            Assert.Equal(1, result.ranking);
            Assert.Equal("finish", me.state);
            Assert.Equal(60, me.distance);
            // The 60 m course has points at indexes 0, 1 and 2; index 2 is the last point, at 60
            // m.
            Assert.Equal(2, me.indexRoad);
            // The video time at 60 m is 60 / 10 = 6 s, compared to 3 decimal places.
            Assert.Equal(6, me.videoTime, 3);
            Assert.Equal("playing", rival.state);
            Assert.True(rival.distance < 60);
        }
    }
}
