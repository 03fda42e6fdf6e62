using System;
using System.IO;
using System.Linq;
using Colyseus.Server;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// J15, J16 and J17 from the program's start, as a user runs them: the rider logs in on the title screen,
    /// goes on to the home scene and opens the course screens, against the stand-in server started in-process.
    /// </summary>
    public class CourseJobTests
    {
        [Fact]
        public void J15EventSlidesRegisterCancelAndTheStartNotificationLeadToTheEventRide()
        {
            using var server = new ServerFixture();
            // Today's event starts ten minutes after the server: its slide shows only if that is still today.
            var today = DateTime.Now.AddMinutes(10).Date == DateTime.Now.Date;
            var output = CourseRun.Run(server, home =>
                {
                    CourseRun.Notify(home, "TestRaceOpen", "RACE_OPEN", server, 8);
                    CourseRun.Notify(home, "TestEventOpen", "EVENT_OPEN", server, 7);
                },
                "click Canvas/HomeScreen/btnEvent", "wait 2", "show Canvas/MapEventScreen",
                "click " + CourseRun.Slide + "/btnRegister", "wait 2", "show Canvas/MapEventScreen",
                "click " + CourseRun.Slide + "/btnRegister", "wait 2", "show Canvas/MapEventScreen",
                // The event's notification comes while the race screen is open.
                "click TemplateScreen/btnBack", "wait 1", "click Canvas/HomeScreen/btnRace", "wait 2",
                "click TestRaceOpen", "wait 2", "show NotificationDetection",
                "click TestEventOpen", "wait 2", "show NotificationDetection",
                "click NotificationDetection/btnDemo", "wait 3", "scene");

            if (today)
            {
                Assert.Contains("EventName  \"夕方のサイクリングイベント\"", output);
                // Seeded as registered: cancel, then register again; the reserved count follows.
                Assert.Contains("Cancel Register Successfully", output);
                Assert.Contains("PlayerCount  \" <size=27>0</size>/20人\"", output);
                Assert.Contains("Register Successfully", output);
                Assert.Contains("PlayerCount  \" <size=27>1</size>/20人\"", output);
            }
            // The rider is registered for the race and the event, so both notifications are answered.
            Assert.Contains("headerText  \"レースが始まる通知\"", output);
            Assert.Contains("headerText  \"イベントが始まる通知\"", output);
            Assert.Contains("overviewText  \"今日の夕方に開かれるイベント\"", output);
            Assert.Contains("LoadCourseData", output);
            // The ride keeps the announced course's name and item flag.
            Assert.Equal("夕方のサイクリングイベント", RuntimeData.curentFocusCourse.name);
            Assert.Equal(1, RuntimeData.curentFocusCourse.item);
            // Only the event screen goes on to the ride, once.
            Assert.Single(output.Split('\n'), line => line == "CONNECT EVENT ROOM SUCCESS!");
            Assert.Contains("scene: GameScene", output);
            Assert.True(File.Exists(Path.Combine(Environment.GetEnvironmentVariable("PROGRAM_DATA"), "Courses", "Datas", "7.json")));
        }

        [Fact]
        public void J16TrainingListDetailDownloadAndARideAgainstAGhost()
        {
            using var server = new ServerFixture();
            const string detail = "Canvas/MapTrainingScreen/Canvas/TrainingCourseDetail";
            const string download = "Canvas/MapTrainingScreen/Canvas/DownloadScreen";
            var output = CourseRun.Run(server, null,
                "click Canvas/HomeScreen/btnTraining", "wait 3", "show Canvas/MapTrainingScreen/Canvas/scroll",
                // Without a subscription only the free course opens.
                "click Canvas/MapTrainingScreen/Canvas/scroll/content/CourseItem[1]/btnClick", "wait 1", "show PopupManager",
                "click PopupManager/container/PopupYesNo(Clone)/buttonNo", "wait 1",
                "click Canvas/MapTrainingScreen/Canvas/scroll/content/CourseItem[0]/btnClick", "wait 3", "show " + detail,
                "click " + detail + "/btnDownload", "wait 1",
                "click " + download + "/scroll/content/DownloadItem/btnClick", "wait 1",
                "click " + download + "/LoadingDataView/PopupConfirmDownload/btnYes", "wait 3", "show " + download,
                "click " + download + "/btnClose", "wait 1",
                "click " + detail + "/ghostScroll/content/GhostItem/btnClick", "click " + detail + "/btnStartGhost", "wait 3", "scene");

            Assert.Contains("text  \"お試しコース無料\"", output);
            Assert.Contains("text  \"湖畔トレーニング\"", output);
            Assert.Contains("サブスクリプション購入により、全てのコースのライドが可能となります。購入しますか？", output);
            Assert.Contains("txtCourseName  \"お試しコース\"", output);
            Assert.Contains("txtName  \"Pro A\"", output);
            Assert.Contains("CheckingVideoUI: video OK", output);
            Assert.Contains("toggle  [x]", output);
            Assert.True(File.Exists(Path.Combine(Environment.GetEnvironmentVariable("PROGRAM_DATA"), "Courses", "Videos", "81_通常_1080p.mp4")));
            Assert.Contains("Join training room TRAINING_81_1", output);
            // The chosen ghost rides in the room beside the rider.
            Assert.Contains("GameRoom OnAddPlayer: Pro Aのゴースト", output);
            Assert.Contains("CreateAllPlayer: 2", output);
            Assert.Contains("scene: GameScene", output);
        }

        [Fact]
        public void J17ShareRidesEditRefusedThenSavedRegisterAndTheLobbyLeadToTheRide()
        {
            using var server = new ServerFixture();
            var countdown = RoomServer.LobbyCountdownSeconds;
            // Long enough to press ready (the lobby takes it while more than 60 s are left), short for a test.
            RoomServer.LobbyCountdownSeconds = 64;
            string output;
            try
            {
                output = CourseRun.Run(server, null,
                    "click Canvas/HomeScreen/btnShareRide", "wait 4", "show " + CourseRun.List,
                    "click " + CourseRun.List + "/btnEditSR", "wait 2",
                    "select " + CourseRun.Setting + "/min 8", "click " + CourseRun.Create, "wait 2", "show PopupManager",
                    "show " + CourseRun.Setting + "/minOverMaxParticipantWarning",
                    "click PopupManager/container/PopupOnlyOK(Clone)/buttonYes", "wait 1",
                    "type " + CourseRun.Setting + "/description 海風を感じて走ります",
                    "select " + CourseRun.Setting + "/min 1", "click " + CourseRun.Create, "wait 3", "show PopupManager",
                    "click PopupManager/container/PopupOnlyOK(Clone)/buttonYes", "wait 1",
                    // Edited again, the ride shows the numbers it holds.
                    "click " + CourseRun.List + "/btnEditSR", "wait 2", "show " + CourseRun.Setting + "/txtMax",
                    "click Canvas/MapShareRideScreen/Canvas/CreateShareRide/mainPanel/btnBackEdit", "wait 2",
                    "click " + CourseRun.Row(1), "wait 3", "click " + CourseRun.Detail + "/btnRegister", "wait 4",
                    "show " + CourseRun.List + "/txtRegistedCount", "show " + CourseRun.Detail,
                    "click " + CourseRun.Row(0), "wait 3", "click " + CourseRun.Detail + "/btnJoinLobby", "wait 3",
                    "click " + CourseRun.Lobby + "/btnReady", "wait 2", "show " + CourseRun.Lobby, "wait 36", "scene");
            }
            finally
            {
                RoomServer.LobbyCountdownSeconds = countdown;
            }

            Assert.Contains("txtHostCount  \"ホスト数 1/1\"", output);
            Assert.Contains("シェアライドを作成に失敗しました。", output);
            Assert.Contains("シェアライドを編集に成功しました。", output);
            Assert.Contains("> show " + CourseRun.Setting + "/txtMax\ntxtMax  \"5\"", output);
            Assert.Contains("txtRegistedCount  \"予約数 3/3\"", output);
            Assert.Contains("btnCancelRegister  [button]", output);
            Assert.Contains("LOBBY CONNECTED: SHARE_RIDE_LOBBY_2", output);
            Assert.Contains("txtListPlayer  \"参加者 1/5\"", output);
            Assert.Contains("Text  \"解除\"", output);
            // The ride's room knows the course of the share ride, so the ride begins.
            Assert.Contains("CreateAllPlayer: 1", output);
            Assert.Contains("scene: GameScene", output);
        }
    }

    public class CourseCreateJobTests
    {
        [Fact]
        public void J17AHostDeletesTheirRideAndCreatesANewOneOnceItsStartIsValid()
        {
            using var server = new ServerFixture();
            const string panel = "Canvas/MapShareRideScreen/Canvas/CreateShareRide/mainPanel";
            var past = DateTime.Now.AddMinutes(-30);
            var output = CourseRun.Run(server, null,
                "click Canvas/HomeScreen/btnShareRide", "wait 4",
                "click " + CourseRun.List + "/btnEditSR", "wait 2", $"click {panel}/btnDeleteSrRegister", "wait 1",
                "click PopupManager/container/PopupDelete(Clone)/buttonYes", "wait 2", $"show {panel}/PopupNotify",
                $"click {panel}/btnClosePopupNotify", "wait 2", "click " + CourseRun.List + "/btnBack", "wait 2",
                "click Canvas/HomeScreen/btnShareRide", "wait 4", $"show {CourseRun.List}/txtHostCount",
                "click " + CourseRun.List + "/btnCreateSR", "wait 2", $"show {panel}",
                $"click {panel}/SRCourseSelect/scroll/content/CourseItem[0]/btnClick", "wait 2",
                $"click {panel}/SRCourseSelect/InfoPanel/btnNext", "wait 2",
                $"type {CourseRun.Setting}/title 街なかを走ろう", $"type {CourseRun.Setting}/description 初めての方も歓迎",
                // Half an hour ago: refused.
                $"type {CourseRun.Setting}/Date/Ref_InputField {past:yyyy/MM/dd}", $"type {CourseRun.Setting}/Time/inputValue {past:HH:mm}",
                "click " + CourseRun.Create, "wait 2", "show PopupManager", $"show {CourseRun.Setting}/startTimeWarning",
                "click PopupManager/container/PopupOnlyOK(Clone)/buttonYes", "wait 1",
                $"type {CourseRun.Setting}/Date/Ref_InputField {DateTime.Now.AddHours(4):yyyy/MM/dd}",
                $"type {CourseRun.Setting}/Time/inputValue {DateTime.Now.AddHours(4):HH:mm}",
                "click " + CourseRun.Create, "wait 4", "show Canvas/MapShareRideScreen/Canvas/popUpCreateSucceed", "show " + CourseRun.List);

            Assert.Contains("Text  \"シェアライドを削除しました。\"", output);
            Assert.Contains("txtHostCount  \"ホスト数 0/1\"", output);
            // No course chosen yet: the create button waits on the settings step.
            Assert.DoesNotContain("btnCreateCourse", SocialJobTests.Shows(output)[2]);
            Assert.Contains("シェアライドを作成に失敗しました。", output);
            Assert.Contains("startTimeWarning\n  warningBox  [button]", output);
            Assert.Contains("Text  \"シェアライドを作成しました。\"", output);
            Assert.Contains(server.Log, l => l.StartsWith("user 1 created share ride", StringComparison.Ordinal));
            var list = output.Substring(output.LastIndexOf("> show " + CourseRun.List, StringComparison.Ordinal));
            Assert.Contains("txtHostCount  \"ホスト数 1/1\"", list);
            Assert.True(list.IndexOf("text  \"街なかを走ろう\"", StringComparison.Ordinal) < list.IndexOf("text  \"みんなで湖畔ライド\"", StringComparison.Ordinal));
        }
    }

    /// <summary>The rider's way from the title screen into the home scene, and the names of the course screens' parts.</summary>
    static class CourseRun
    {
        public const string Slide = "Canvas/MapEventScreen/Canvas/EventSlideShow/container/EventSlide(Clone)";
        public const string List = "Canvas/MapShareRideScreen/Canvas/ListCourseSR";
        public const string Detail = "Canvas/MapShareRideScreen/Canvas/SRCourseDetail";
        public const string Setting = "Canvas/MapShareRideScreen/Canvas/CreateShareRide/mainPanel/SRCourseSetting";
        public const string Create = Setting + "/btnCreateCourse";
        public const string Lobby = "Canvas/MapShareRideScreen/Canvas/JoinShareRide/mainPanel";

        public static string Row(int index) => $"{List}/scroll/content/CourseItem[{index}]/btnClick";

        static readonly string[] Home =
        {
            "wait 3", "click Canvas/StartScreen/Group/NotRememberMe/btnLogin", "wait 0.5",
            "type Canvas/StartScreen/Group/Login/inputUserID rider@example.com",
            "type Canvas/StartScreen/Group/Login/inputPassword password1",
            "click Canvas/StartScreen/Group/Login/btnLogin", "wait 5", "click Canvas/TopScreen/btnHome", "wait 4",
        };

        /// <summary>
        /// Runs the program from the start with a fresh data folder, logs the rider in, goes home and runs the commands.
        /// atHome runs when the home scene has loaded (a test's own buttons go there).
        /// </summary>
        public static string Run(ServerFixture server, Action<Transform> atHome, params string[] commands)
        {
            Player.FreshData();
            UnityAction<Scene, LoadSceneMode> loaded = (scene, mode) =>
            {
                if (scene.name == "HomeScene") atHome?.Invoke(null);
            };
            SceneManager.sceneLoaded += loaded;
            try
            {
                return Player.Run(Home.Concat(commands).Concat(new[] { "quit" }).ToArray());
            }
            finally
            {
                SceneManager.sceneLoaded -= loaded;
            }
        }

        /// <summary>
        /// A button of the test's own that has the world room announce a course at once, with the body that the host's
        /// schedule gives it (the room server announces it by itself only five minutes before the start).
        /// </summary>
        public static void Notify(Transform parent, string button, string type, ServerFixture server, int courseId)
        {
            var schedule = System.Text.Json.Nodes.JsonNode.Parse(new System.Net.Http.HttpClient().GetStringAsync(server.Server.Url + "assets/world/schedule.json").Result);
            var body = schedule.AsArray().First(entry => (int)entry["body"]["id"] == courseId)["body"].ToJsonString();
            Scenes.Build.Object<Button>(button, parent).onClick.AddListener(() => RoomServer.Notify(type, body));
        }
    }
}
