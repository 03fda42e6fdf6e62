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
    }
}
