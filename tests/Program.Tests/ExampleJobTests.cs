using Xunit;

namespace Program.Tests
{
    /// <summary>J24: the components that no scene holds, run as the start's examples do (<c>example NAME SCRIPT</c>).</summary>
    public class ExampleJobTests
    {
        [Fact]
        public void TheApiExampleReadsItsToDoFromTheServerAndTheRoomTestIsRefusedARoomWithoutAName()
        {
            using var server = new ServerFixture();
            Player.FreshData();
            var api = Player.RunWith(new[] { "example", "ApiExample" }, "wait 2", "quit");
            Assert.Contains("{\"userId\":1,\"id\":5,\"title\":\"pump the tyres\",\"completed\":true}", api);
            Assert.DoesNotContain("[Error]", api);

            var test = Player.RunWith(new[] { "example", "Test" }, "wait 1", "quit");
            Assert.Contains("[Error] Gameroom: provided room name \"\" not defined", test);
        }

        [Fact]
        public void TheVoiceDemoRefusesAWrongPasswordThenLogsInMakesAndJoinsARoom()
        {
            using var server = new ServerFixture();
            Player.FreshData();
            // The demo's login and room hosts are the fixture's server (the settings file names the README's port).
            var settings = typeof(VoiceChatConfig).GetField("settings", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
            _ = VoiceChatConfig.SyncUrl;
            var config = (Newtonsoft.Json.Linq.JObject)settings.GetValue(null);
            config["apiUrl"] = server.Server.Url + "voice";
            config["roomsUrl"] = server.Server.Url + "voice/rooms";
            try
            {
                // The README's voice.txt, a wrong password first: the script's first lines come after the demo's Start.
                var voice = Player.RunWith(new[] { "example", "WELVOVEXDemo" }, "type Canvas/username hanako@example.com",
                    "type Canvas/password wrong", "click Canvas/btnLogin", "wait 2", "show Canvas/status",
                    "type Canvas/password password2", "click Canvas/btnLogin", "wait 2",
                    "type Canvas/roomId 1", "click Canvas/btnCreate", "wait 1", "click Canvas/btnJoin", "wait 2", "show Canvas/status", "quit");
                var shows = SocialJobTests.Shows(voice);
                Assert.Contains("401", shows[0]);
                Assert.Contains("status  \"SessionId: ", shows[1]);
            }
            finally
            {
                settings.SetValue(null, null);
            }
        }
    }
}
