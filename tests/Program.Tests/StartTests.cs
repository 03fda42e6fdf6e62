using Xunit;

namespace Program.Tests
{
    public class StartTests
    {
        [Fact]
        public void TitleSceneComesUpFromTheStartAndQuits()
        {
            // Reset first so the scene reached does not depend on data an earlier test left
            // behind.
            Player.FreshData();
            var output = Player.Run("scene", "show", "quit");
            Assert.Contains("scene: TitleScene", output);
            Assert.Contains("Canvas", output);
        }
    }
}
