/*
 * Starts a training ride on the player's own thread and checks it from the player's main thread,
 * as the course and training screens would leave it. Ride shortens the room server's start delay,
 * registers a 200 m test course, logs the rider in, starts the engine, then posts StartTraining
 * followed by the test's ride function; results or exceptions come back through a
 * TaskCompletionSource. StartTraining builds the managers the earlier scenes would have made, sets
 * the chosen course and ghost in RuntimeData, and hooks OnGameRoomReady to send READY and load
 * GameScene. The static state it changes (start delay, ready callback) is put back in Ride's
 * finally, so later tests in the same process start clean.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Colyseus.Server;
using jp.co.galvivio.Application.RoomManagement;
using Newtonsoft.Json.Linq;
using UniRx.Async;
using UnityEngine;
using UnityEngine.Host;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Zenject;
using Object = UnityEngine.Object;

namespace Program.Tests
{
    /// <summary>
    /// J18 and J19: a training ride on a short course, from the moment the course screen starts it, as the training
    /// screens leave things (the chosen course, the ride's room joined, READY sent, GameScene loaded), against the
    /// in-process room server and the stand-in REST server. The rider has no trainer: a test user rides on the
    /// ride's demo controls.
    /// </summary>
    public class RideJobTests
    {
        /// <summary>
        /// Used as the course's id and in the room name TRAINING_950_{userId}.
        /// </summary>
        const int CourseId = 950;
        /// <summary>
        /// In metres; a finished ride's distance equals this value, which J18 checks as 200 and
        /// "200.00".
        /// </summary>
        const float CourseLength = 200;

        /// <summary>Runs the player and, on its main thread, starts a training ride (with a ghost of that time, ms);
        /// ride then drives it and reports through done.</summary>
        static T Ride<T>(float? ghostTime, Func<TaskCompletionSource<T>, UniTask> ride, bool quits = false)
        {
            // Saved here and restored in the finally, since the delay is a static shared by every
            // test in the process.
            var delay = RoomServer.GameStartDelaySeconds;
            // With this delay the J18 test sees the countdown 5, 4, 3, 2, 1 before racing starts.
            RoomServer.GameStartDelaySeconds = 6;
            // The course is registered only for this ride and removed when the using scope ends.
            using var courses = new TestCourses((CourseId, CourseLength));
            Player.FreshData();
            // Logged in, with the store lists, as the login screen leaves it.
            Task.Run(async () =>
            {
                await Networking.Api.Auth.Login(new PostLoginRequest.PostObject { Email = "rider@example.com", Password = "password1" });
                await Networking.Api.Store.GetHelmetStoreList();
                await Networking.Api.Store.GetSpecialItemStoreList();
            }).Wait();
            // Set after login, which fills RuntimeData.user.info, and before the ride reads it.
            RuntimeData.user.info.isTest = 1;
            Scenes.GameMain.Register();
            // RunContinuationsAsynchronously keeps TrySetResult on the player thread from running
            // the waiting test code inline on that thread.
            var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            // The script only keeps the engine alive for up to 300 seconds; the finally's posted
            // Quit normally ends it far sooner.
            var player = new Thread(() => Engine.Run(new StringReader("wait 300\nquit"))) { IsBackground = true };
            player.Start();
            try
            {
                Assert.True(SpinWait.SpinUntil(() => Engine.IsRunning, 10000), "the player did not start");
                // The async lambda runs on the player's main thread; any exception from
                // StartTraining or ride is routed into done, so the test fails with it instead of
                // waiting out the timeout.
                Engine.Post(async () =>
                {
                    try
                    {
                        await StartTraining(ghostTime);
                        await ride(done);
                    }
                    catch (Exception e) { done.TrySetException(e); }
                });
                Assert.True(done.Task.Wait(TimeSpan.FromSeconds(120)), "timed out");
                // Only the J19 test quits the app itself; here the engine must have stopped within
                // five seconds of its result.
                if (quits) Assert.True(SpinWait.SpinUntil(() => !Engine.IsRunning, 5000), "the app has quit");
                return done.Task.Result;
            }
            finally
            {
                Engine.Post(Application.Quit);
                player.Join(TimeSpan.FromSeconds(10));
                // Clears the static ready callback so a later room test does not load GameScene
                // through it.
                RoomManager.OnGameRoomReady = null;
                RoomServer.GameStartDelaySeconds = delay;
            }
        }

        /// <summary>What the start and the training course screens do before the ride scene.</summary>
        static async UniTask StartTraining(float? ghostTime)
        {
            // A SoundManager may survive from an earlier test in the same process, so one is built
            // with its clips only when none exists.
            if (Object.FindObjectOfType<SoundManager>() == null)
            {
                var sound = Scenes.Build.Object<SoundManager>("SoundManager");
                sound.musicClips = Enumerable.Range(0, 4).Select(i => Resources.Load<AudioClip>("Sounds/BGM_" + i)).ToArray();
                sound.effectClips = new[] { Resources.Load<AudioClip>("Sounds/SE_TapOk") };
                sound.bicycleRunClips = new[] { Resources.Load<AudioClip>("Sounds/SE_BicycleRun") };
            }
            // Reading each Instance makes the singleton exist before the ride scene needs it.
            _ = RoomManager.Instance;
            _ = UIPopupManager.Instance;
            _ = DownloadImageManager.Instance;
            if (Object.FindObjectOfType<BLEManager>() == null) Scenes.Build.Object<BLEManager>("BLEManager");
            Scenes.GameScene.Keepers();
            // The config comes from the project container and is loaded only once per process.
            var config = ProjectContext.Instance.Container.Resolve<ConfigDataManager>();
            if (!config.isLoaded) await config.Load();
            // The character and user icon assets are loaded from the config's lists, and the ride
            // waits until they are ready before building bikes.
            AssetModels.Instance.LoadAsset(config.masterCharacterContainer.DataList, config.masterUserIconContainer.DataList);
            await UniTask.WaitUntil(() => AssetModels.Instance.IsLoaded);

            // The course detail: the chosen course, its ghost, the ride's room.
            RuntimeData.courseInfo = JObject.Parse(TestCourses.Course(CourseId, CourseLength))["CourseInfo"].ToObject<CourseInfo>();
            // The parsed course info gets the test course id as a string, matching the number in
            // the room name.
            RuntimeData.courseInfo.ID = CourseId.ToString();
            RuntimeData.curentFocusCourse = new Course { id = CourseId, name = RuntimeData.courseInfo.Name, overview = RuntimeData.courseInfo.Overview };
            RuntimeData.user.type = ClientType.PLAYER;
            RoomManager.mode = (int)GameMode.Training;
            // Ghost mode is on exactly when a ghost time is given; NPC racing stays off in every
            // case.
            PlayerManager.Instance.IsGhostRacingMode = ghostTime != null;
            PlayerManager.Instance.IsRacingWithNPC = false;
            var options = new Dictionary<string, object>
            {
                { "name", RuntimeData.user.info.nickname }, { "userId", RuntimeData.user.info.userId }, { "clientType", "PLAYER" },
            };
            // The room server gets the ghost through the join options: a name and its time in
            // milliseconds.
            if (ghostTime != null)
            {
                RuntimeData.GhostInfo = new ResultGame { id = 1, userId = 2, playerName = "Pro A", time = ghostTime.Value, avatarId = 1, bicycleId = 1, helmetId = 1 };
                RuntimeData.ghostRankingList.Clear();
                options["ghosts"] = new[] { new Dictionary<string, object> { { "name", "Pro Aのゴースト" }, { "time", ghostTime.Value } } };
            }

            // The training screen, once the room is there: demo ride without a trainer, READY, the ride scene.
            RoomManager.OnGameRoomReady = () =>
            {
                BLEManager.Instance.IsDemo = BLEManager.Instance.connectedDevices.Count == 0;
                PlayerManager.Instance.IndexAvatarLocal = RuntimeData.user.info.garage.useAvatarId;
                PlayerManager.Instance.IndexBicycleLocal = RuntimeData.user.info.garage.useBicycleId;
                PlayerManager.Instance.IndeHelmetLocal = RuntimeData.user.info.garage.useHelmetId;
                PlayerManager.Instance.BicycleColorLocal = RuntimeData.user.info.garage.bicycleFrameColor;
                PlayerManager.Instance.BikerGender = RuntimeData.user.info.gender;
                RoomManager.Instance.GameRoom.Send(RoomConfig.SyncMessage.READY.ToString());
                SceneManager.LoadScene("GameScene");
            };
            RoomManager.QuickConnect($"TRAINING_{CourseId}_{RuntimeData.user.info.userId}", options, Room.GAME_ROOM);
        }

        /// <summary>
        /// Polls once per Update frame until the condition holds, measuring the limit in wall-clock
        /// time; the TimeoutException names what was awaited and reaches done through Ride's catch.
        /// </summary>
        static async UniTask Until(Func<bool> condition, string what, float seconds = 60)
        {
            var end = DateTime.Now.AddSeconds(seconds);
            while (!condition())
            {
                if (DateTime.Now > end) throw new TimeoutException("waiting for " + what);
                await UniTask.Yield(PlayerLoopTiming.Update, default);
            }
        }

        /// <summary>
        /// Fails with the missing path instead of returning null, so a wrong path reads clearly in
        /// the test's failure.
        /// </summary>
        static GameObject Find(string path) => GameObject.Find(path) ?? throw new InvalidOperationException(path + " not found");

        /// <summary>
        /// Invokes the button's onClick directly; interactability is not checked.
        /// </summary>
        static void Click(string path) => Find(path).GetComponent<Button>().onClick.Invoke();

        static string Text(string path) => Find(path).GetComponent<Text>().text;

        /// <summary>
        /// The room player behind the local bike, whose distance and state the tests read.
        /// </summary>
        static jp.co.galvivio.Application.RoomManagement.Player Local => PlayerManager.Instance.LocalBiker.controller.Player;

        [Fact]
        public void J18TheRideCountsDownMovesOnTheDemoControlsWithItsGhostAndHudAndFinishes()
        {
            // The ghost's time is 60000 ms for the 200 m course.
            var seen = Ride<Dictionary<string, object>>(60000, async done =>
            {
                var seen = new Dictionary<string, object>();
                await Until(() => SceneManager.GetActiveScene().name == "GameScene" && Object.FindObjectOfType<GameController>() != null, "the ride scene");
                var countDown = Object.FindObjectOfType<CountDownUIControl>();
                // Waits for the countdown to start so the notice text is read while it shows.
                await Until(() => countDown.CurrentCountdownTime > 0, "the countdown");
                seen["notice"] = Text("CanvasMain/NotiCanvas/notiContent/notiText");
                var numbers = new HashSet<float>();
                // Records every countdown value seen each frame until racing begins and the local
                // bike exists; the HashSet keeps each value once however many frames show it.
                while (!GameController.Instance.IsRacing || PlayerManager.Instance.LocalBiker == null)
                {
                    numbers.Add(countDown.CurrentCountdownTime);
                    await UniTask.Yield(PlayerLoopTiming.Update, default);
                }
                // Zero is dropped and the rest sorted high to low, so the assertion can compare
                // the first five against 5, 4, 3, 2, 1.
                seen["countdown"] = numbers.Where(n => n > 0).OrderByDescending(n => n).ToArray();

                // The demo controls: full speed.
                for (var i = 0; i < 80; i++) Click("CanvasMain/GroupControllerDemo/btnSpeedUp");
                await UniTask.Delay(TimeSpan.FromSeconds(3));
                // The ghost is the bike whose room player has type "ghost".
                var ghost = Object.FindObjectsOfType<BikePlayer>().First(b => b.controller.Player.type == "ghost");
                seen["distance"] = Local.distance;
                seen["moved"] = PlayerManager.Instance.LocalBiker.transform.position.magnitude;
                seen["ghostDistance"] = ghost.controller.Player.distance;
                seen["speedText"] = Text("CanvasMain/Meter/SpeedText");
                seen["roadLength"] = Text("CanvasMain/Meter/textRoadLength");
                seen["time"] = Text("CanvasMain/Time/textCountTime");
                seen["rank"] = Text("CanvasMain/Rank/textCurrentRank");
                seen["ghostPanel"] = Text("CanvasMain/GhostInfoMainScreen/Name");
                // Both the minimap and the course chart are expected to show two markers, the
                // rider and the ghost, while the player list has one row.
                seen["markers"] = Find("CanvasMinimap/MapHolder/Minimap/MinimapPlayers").transform.childCount;
                seen["chartMarkers"] = Object.FindObjectsOfType<PosPlayerOnMapComponent>().Length;
                seen["listRows"] = Find("CanvasMain/PlayerListHolder/ListPlayerPanel/ListCanvas/Scroll/Content").GetComponentsInChildren<PlayerItem>().Length;

                // The rank text starts as 順位; waiting until it differs means the result screen has
                // its values filled in, not just shown.
                await Until(() => Object.FindObjectOfType<ResultScreen>() != null && Text("CanvasResult/txtEventRank") != "順位", "the result");
                seen["state"] = Local.state;
                seen["finalDistance"] = Local.distance;
                seen["resultDistance"] = Text("CanvasResult/txtDistance");
                seen["resultRank"] = Text("CanvasResult/txtEventRank");
                done.TrySetResult(seen);
            });

            Assert.Equal("まもなくライドがスタートします", seen["notice"]);
            Assert.Equal(new[] { 5f, 4f, 3f, 2f, 1f }, ((float[])seen["countdown"]).Take(5));
            Assert.True((float)seen["distance"] > 10, "the rider moved on");
            Assert.True((float)seen["moved"] > 10, "the bike moved in the world");
            Assert.True((float)seen["ghostDistance"] > 1, "the ghost rides");
            Assert.Equal("80", seen["speedText"]);
            Assert.EndsWith("m", (string)seen["roadLength"]);
            Assert.NotEqual("00:00:00", seen["time"]);
            Assert.StartsWith("1\n", (string)seen["rank"]);
            Assert.Equal("Pro Aのゴースト", seen["ghostPanel"]);
            Assert.Equal(2, seen["markers"]);
            Assert.Equal(2, seen["chartMarkers"]);
            Assert.Equal(1, seen["listRows"]);
            Assert.Equal("finish", seen["state"]);
            Assert.Equal(CourseLength, seen["finalDistance"]);
            Assert.StartsWith("200.00", (string)seen["resultDistance"]);
            Assert.Equal("1", seen["resultRank"]);
        }

        [Fact]
        public void J18AGhostFasterThanTheRiderFinishesAtTheEnd()
        {
            // An 8000 ms ghost over 200 m; the rider never presses the speed button, so the ghost
            // reaches the end first.
            var finished = Ride<bool>(8000, async done =>
            {
                await Until(() => GameController.Instance != null && GameController.Instance.IsRacing && PlayerManager.Instance.LocalBiker != null, "the start");
                var ghost = Object.FindObjectsOfType<BikePlayer>().First(b => b.controller.Player.type == "ghost");
                // The ghost's room state changes to "finish" first, then the bike's own isFinish
                // flag is awaited.
                await Until(() => ghost.controller.Player.state == "finish", "the ghost at the end", 30);
                await Until(() => ghost.isFinish, "the ghost's finish", 10);
                done.TrySetResult(true);
            });

            Assert.True(finished);
        }

        [Fact]
        public void J19TheMenuEndsTheRideTheResultShowsAndSharesAndTheMenuLeavesAndQuits()
        {
            // No ghost: the J19 ride is the rider alone.
            var seen = Ride<Dictionary<string, object>>(null, async done =>
            {
                var seen = new Dictionary<string, object>();
                await Until(() => GameController.Instance != null && GameController.Instance.IsRacing && PlayerManager.Instance.LocalBiker != null, "the start");
                for (var i = 0; i < 30; i++) Click("CanvasMain/GroupControllerDemo/btnSpeedUp");
                await UniTask.Delay(TimeSpan.FromSeconds(3));

                // The menu's end, confirmed.
                Click("CanvasMain/Menu/MenuButton");
                Click("CanvasMain/Menu/menu/BtnEnd");
                Click("CanvasMain/Menu/popupEnd/btnYes");
                await Until(() => Object.FindObjectOfType<ResultScreen>() != null && Text("CanvasResult/txtEventRank") != "順位", "the result");
                foreach (var field in new[] { "NameCourse", "txtTime", "txtCalories", "txtDistance", "txtEventRank", "BestRecord", "totalKcal", "totalTime", "totalMileages", "weeklyKcal", "monthlyMileages" })
                {
                    seen[field] = Text("CanvasResult/" + field);
                }
                seen["ridden"] = Local.distance;

                // Share: the picture is written and the share page opens in the web view.
                var web = Object.FindObjectOfType<Vuplex.WebView.CanvasWebViewPrefab>(true);
                var dir = Path.Combine(Application.persistentDataPath, "Screenshots");
                // The screenshot folder may not exist yet; counting its files first lets the test
                // count just the pictures the share adds.
                var shots = Directory.Exists(dir) ? Directory.GetFiles(dir).Length : 0;
                Click("CanvasResult/FBShare");
                // The web view starts on about:blank, so any other URL means the share page
                // opened.
                await Until(() => web.WebView != null && web.WebView.Url != "about:blank", "the share page");
                seen["shareUrl"] = web.WebView.Url;
                // One new PNG is expected from a single share click.
                seen["pictures"] = Directory.GetFiles(dir, "*.png").Length - shots;

                // The menu's leave, then its quit.
                var leave = Find("CanvasMain/Menu").GetComponentsInChildren<Button>(true).First(b => b.name == "btnLeave");
                var quit = Find("CanvasMain/Menu").GetComponentsInChildren<Button>(true).First(b => b.name == "btnQuitApp");
                leave.onClick.Invoke();
                // Read right after leave: the local bike is expected to be cleared synchronously.
                seen["local"] = PlayerManager.Instance.LocalBiker == null;
                await UniTask.Delay(TimeSpan.FromSeconds(1));
                // One second later the game room is expected to have no users.
                seen["roomLeft"] = RoomManager.Instance.GameRoom.GetUsers().Length == 0;
                // The result is handed back before quit is clicked, so the test has its values
                // even as the app shuts down.
                done.TrySetResult(seen);
                quit.onClick.Invoke();
            }, quits: true);

            Assert.Equal("テストコース", seen["NameCourse"]);
            Assert.NotEqual("00:00:00", seen["txtTime"]);
            Assert.EndsWith("kcal</size>", (string)seen["txtCalories"]);
            // The result's distance text starts with the rider's distance formatted to two
            // decimals.
            Assert.StartsWith(((float)seen["ridden"]).ToString("N2"), (string)seen["txtDistance"]);
            Assert.Equal("1", seen["txtEventRank"]);
            Assert.StartsWith("ベストレコード", (string)seen["BestRecord"]);
            Assert.EndsWith("kcal</size>", (string)seen["totalKcal"]);
            Assert.Matches(@"^\d\d:\d\d$", (string)seen["totalTime"]);
            Assert.EndsWith("km", ((string)seen["monthlyMileages"]).Replace("<size=50>", "").Replace("</size>", ""));
            Assert.StartsWith("https://www.facebook.com/sharer.php?u=", (string)seen["shareUrl"]);
            Assert.Equal(1, seen["pictures"]);
            Assert.True((bool)seen["local"], "the ride's riders are cleared");
            Assert.True((bool)seen["roomLeft"], "the game room is left");
        }
    }
}
