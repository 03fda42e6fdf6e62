using System.IO;
using System.Linq;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// J6 from the start: logged in through the title screen against the server's fixture, the top scene syncs the
    /// music list (the missing tracks download through UpdateSound), loads the archive videos and offers the way on.
    /// </summary>
    public class TopSceneJobTests
    {
        internal static string[] LogIn(string email = "rider@example.com", string password = "password1") => new[]
        {
            "wait 2",
            "type StartScreen/Group/Login/inputUserID " + email,
            "type StartScreen/Group/Login/inputPassword " + password,
            "click StartScreen/Group/Login/btnLogin",
            "wait 4",
        };

        internal static string[] Steps(string[] start, params string[] lines) => start.Concat(lines).Concat(new[] { "quit" }).ToArray();

        [Fact]
        public void TheTopSceneSyncsTheMusicAndLoadsTheArchive()
        {
            using var server = new ServerFixture();
            var data = Player.FreshData();
            var output = Player.Run(Steps(LogIn(), "scene", "show UpdateSound", "click UpdateSound/container/btnUpdate", "wait 2", "show TopScreen"));
            Assert.Contains("scene: TopScene", output);
            Assert.Contains("Archive videos: 2", output);
            Assert.Contains("ダウンロード", output);
            Assert.Equal(new[] { "1.mp3", "2.mp3", "3.mp3" }, Directory.GetFiles(Path.Combine(data, "Music")).Select(Path.GetFileName).OrderBy(name => name));
            Assert.Contains("btnHome", output);
            Assert.Contains("btnLiveStream", output);
        }
    }
}
