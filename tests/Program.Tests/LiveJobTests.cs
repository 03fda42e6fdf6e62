using System.Linq;
using Xunit;
using static Program.Tests.TopSceneJobTests;

namespace Program.Tests
{
    /// <summary>
    /// J22 from the start, logged in through the title screen and on from the top scene to the livestream scene: the
    /// live list from api/live, watching the stream on now (the web view loads it, the chat room is joined and a sent
    /// message shows in the chat), the archive videos by category, and VR spectating (the course's game room joined as
    /// a spectator, then the ride scene).
    /// </summary>
    public class LiveJobTests
    {
        const string Watch = "WatchVideoScreen/";
        const string Chat = Watch + "ChatBox/";

        static string[] Live(string email, string password) =>
            LogIn(email, password).Concat(new[] { "click TopScreen/btnLiveStream", "wait 3" }).ToArray();

        [Fact]
        public void ASubscriberWatchesTheStreamOnNowChatsFindsTheArchiveByCategoryAndSpectatesAVRRide()
        {
            using var server = new ServerFixture();
            server.Server.SetMember("hanako@example.com", true);
            Player.FreshData();
            var output = Player.Run(Steps(Live("hanako@example.com", "password2"), "scene",
                "click liveButton", "wait 2", "show LiveSection",
                // The list's row opens the stream it shows.
                "click LiveItem", "wait 3", "click " + Watch + "btnBackToTop", "wait 1", "click liveButton", "wait 2",
                "click LiveSection/LiveNow/Panel/Info/btnWatchLive", "wait 3", "show " + Watch + "VimeoScreen",
                "type " + Chat + "inputChat こんにちは", "click " + Chat + "BtnSendChat", "wait 1", "show " + Chat + "LiveChat",
                "click " + Watch + "btnBackToTop", "wait 1", "click ArchiveButton", "wait 2", "show ArchiveSection/Categories",
                "click Cate_training/btnMore", "wait 1", "show DetailVimeo",
                "click VRButton", "wait 3", "show VRSection", "click VRSection/Courses/VRContent(Clone)/join", "wait 4", "scene"));

            Assert.Contains("scene: LiveStreamScene", output);
            Assert.Contains("LiveTitle  \"夕方のライブトレーニング\"", output);
            Assert.Contains("upcomingTitle  \"まもなく配信：峠ライド\"", output);
            var row = output.Split("> click LiveItem")[1].Split("> click")[0];
            Assert.Contains("/live3.html", row);
            Assert.DoesNotContain("live1", row);
            Assert.Contains("Chat Room Joined", output);
            Assert.Contains("Title  \"ライブ配信：夕方のライブトレーニング\"", output);
            Assert.Contains("\"はなこ: こんにちは\"", output);
            Assert.Contains("Archive category training: 2 videos", output);
            Assert.Contains("VideoTitle  \"湖畔ライド アーカイブ\"", output);
            Assert.Contains("textTitle  \"トレーニング\"", output);
            Assert.Contains("overview  \"ナイトシティVR", output);
            Assert.Contains("CONNECT SERVER SUCCESS!", output);
            Assert.Contains("scene: GameScene", output);
            Assert.DoesNotContain("[Exception]", output.Split("> click VRSection")[0]);
        }
    }
}
