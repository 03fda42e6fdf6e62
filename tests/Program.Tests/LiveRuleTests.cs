/*
 * Checks the livestream scene's rules through full program runs and one bare UI scene. The runs
 * cover which seeded streams count as live or upcoming relative to the server's now, and how the
 * subscription gate shows the purchase popup without playing a stream or joining the chat. The
 * bare scene checks that the chat list keeps only its last 30 messages.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using jp.co.galvivio.Application.RoomManagement;
using Networking;
using StandIn.Server;
using UnityEngine;
using Xunit;
using static Program.Tests.TopSceneJobTests;

namespace Program.Tests
{
    /// <summary>The rules the livestream job rests on, through the livestream scene's own code.</summary>
    public class LiveRuleTests
    {
        /// <summary>
        /// At the time of the run, a stream is live from its start to its end (both bounds left out), upcoming from its
        /// notice to its start (the earliest start of those is shown), and neither before its notice or after its end.
        /// </summary>
        [Fact]
        public void AStreamIsLiveBetweenItsStartAndEndAndUpcomingBetweenItsNoticeAndStart()
        {
            // A new temp folder per run holds the edited seed, so separate runs never write the
            // same file.
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "program-tests", Guid.NewGuid().ToString("N"))).FullName;
            var seed = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.json")));
            // Builds one stream row in which only the id, the title and the three times differ,
            // with times written relative to now, such as now+10m.
            JsonObject Stream(int id, string title, string notify, string start, string end) => new JsonObject
            {
                ["id"] = id, ["title"] = title, ["overview"] = "", ["url"] = "/assets/live/live3.html", ["thumbnail"] = "/assets/images/live1.png",
                ["startTime"] = start, ["endTime"] = end, ["notifyTime"] = notify, ["notifyImageUrl"] = "/assets/images/live1.png", ["status"] = "",
            };
            // Timeline: 1 is still before its notice and 4 ended a minute ago. 3 began 10 minutes
            // ago with 50 left, making it the one live row. 2 and 5 are both past notice, but 5
            // starts at +20m, before 2's +40m, so only 5 shows as upcoming.
            seed["lives"] = new JsonArray(
                Stream(1, "告知前の配信", "now+10m", "now+1h", "now+2h"),
                Stream(2, "あとの予定の配信", "now-5m", "now+40m", "now+100m"),
                Stream(3, "配信中の配信", "now-1h", "now-10m", "now+50m"),
                Stream(4, "終わった配信", "now-3h", "now-2h", "now-1m"),
                Stream(5, "次の予定の配信", "now-5m", "now+20m", "now+80m"));
            File.WriteAllText(Path.Combine(dir, "seed.json"), seed.ToJsonString());

            // Api.Config is static, so the old value is kept and restored in finally for the tests
            // that run after this one.
            var previous = Api.Config;
            // Port 0 asks the OS for any free port; the client is then pointed at server.Url.
            using var server = StandInServer.Start(new[] { "--urls", "http://127.0.0.1:0", "--seed", Path.Combine(dir, "seed.json") }, _ => { });
            Api.Config = new ApiConfig { Domain = server.Url };
            try
            {
                Player.FreshData();
                var output = Player.Run(Steps(LogIn(), "click TopScreen/btnLiveStream", "wait 3", "click liveButton", "wait 2",
                    "show LiveSection"));
                var live = output.Split("> show LiveSection").Last();

                Assert.Contains("LiveTitle  \"配信中の配信\"", live);
                // Exactly one LiveItem row: the pre-notice, upcoming and ended streams are not
                // listed as live.
                Assert.Single(live.Split('\n'), line => line.Trim().StartsWith("LiveItem"));
                Assert.Contains("upcomingTitle  \"次の予定の配信\"", live);
                Assert.DoesNotContain("あとの予定の配信", live);
                Assert.DoesNotContain("告知前の配信", live);
                Assert.DoesNotContain("終わった配信", live);
                Assert.DoesNotContain("NoLive", live);
            }
            finally
            {
                Api.Config = previous;
            }
        }

        /// <summary>The subscription gates stay in force: without it, the live stream and the archive videos show the
        /// purchase popup and nothing plays.</summary>
        [Fact]
        public void WithoutTheSubscriptionTheLiveStreamAndTheArchiveVideosShowThePurchasePopup()
        {
            using var server = new ServerFixture();
            Player.FreshData();
            var output = Player.Run(Steps(LogIn(), "click TopScreen/btnLiveStream", "wait 3",
                "click liveButton", "wait 2", "click LiveSection/LiveNow/Panel/Info/btnWatchLive", "wait 1", "show PopupManager",
                "click PopupYesNo(Clone)/buttonNo", "wait 1", "show WatchVideoScreen",
                "click ArchiveButton", "wait 2", "click Cate_training/Videos/VideoItem", "wait 1", "show PopupManager"));

            // The split count is the number of purchase popup titles printed: one for the live
            // button and one for the archive video.
            Assert.Equal(2, output.Split("title  \"課金").Length - 1);
            // Choosing No leaves the watch screen unopened.
            Assert.Contains("show: WatchVideoScreen not found", output);
            Assert.DoesNotContain("Chat Room Joined", output);
            Assert.DoesNotContain("Loading: ", output);
        }

        /// <summary>The chat keeps the last 30 lines: each line past that removes the oldest.</summary>
        [Fact]
        public void TheChatKeepsTheLastThirtyLines()
        {
            // Assigned in the scene builder and used in the probe's callback, so it lives outside
            // both lambdas.
            LivechatManager chat = null;
            var output = UiScene.Run(() =>
            {
                var canvas = Scenes.Build.Canvas();
                chat = Scenes.LiveStreamScene.Chat(canvas, Scenes.Build.Object("Templates", canvas, false).transform);
                Scenes.Build.Object<Probe>("Probe").Begin = _ =>
                {
                    for (var i = 1; i <= 35; i++)
                    {
                        chat.SendLiveChat(new ChatMessage { sender = new ChatPlayer { name = "viewer", iconId = 1 }, content = "message " + i });
                    }
                };
            }, "wait 0.2", "show LiveChat/Messages");

            var lines = output.Split("> show LiveChat/Messages").Last().Split('\n').Where(line => line.Contains("ChatMessage(Clone)")).ToList();
            Assert.Equal(30, lines.Count);
            // Index 1 after splitting on the row name is the first message row, which must be
            // message 6: of the 35 sent, 1 to 5 were dropped.
            Assert.Contains("\"viewer: message 6\"", output.Split("> show LiveChat/Messages").Last().Split("ChatMessage(Clone)")[1]);
            Assert.DoesNotContain("\"viewer: message 5\"", output);
            Assert.Contains("\"viewer: message 35\"", output);
        }
    }
}
