using System.Linq;
using Xunit;
using static Program.Tests.TopSceneJobTests;

namespace Program.Tests
{
    /// <summary>
    /// J7 and J23 from the start, logged in through the title screen and on through the top scene: the home scene
    /// with ScreenManager's screens and the bottom bar, and the options.
    /// </summary>
    public class HomeJobTests
    {
        /// <summary>
        /// Appends the home button and a 3 s wait to LogIn's commands; Steps then puts each test's
        /// own commands after these.
        /// </summary>
        internal static string[] Home(string email = "rider@example.com", string password = "password1") =>
            LogIn(email, password).Concat(new[] { "click TopScreen/btnHome", "wait 3" }).ToArray();

        [Fact]
        public void TheHomeSceneShowsTheRiderAndOpensEachScreenFromTheBottomBar()
        {
            using var server = new ServerFixture();
            Player.FreshData();
            var output = Player.Run(Steps(Home(), "scene", "show Canvas/HomeScreen", "show Showroom",
                "click BottomHomeManager/btnPlayer", "wait 1", "show Canvas/PlayerDetailScreen",
                "click BottomHomeManager/btnMission", "wait 1", "click BottomHomeManager/btnStore", "wait 1",
                "click BottomHomeManager/btnGarage", "wait 1", "click BottomHomeManager/btnDeviceSetting", "wait 1",
                "click BottomHomeManager/btnHome", "wait 1", "click Canvas/HomeScreen/btnCalendar", "wait 2",
                "show Canvas/HomeScreen/CalendarPanel/DetailCalendar", "click TemplateScreen/btnMail", "wait 1", "show Canvas/MailScreen"));
            Assert.Contains("scene: HomeScene", output);
            Assert.Contains("textNickname  \"たろう\"", output);
            Assert.Contains("Blank player(Clone)", output);
            // Shown cuts out just the Showroom listing, so the model must appear there on a line
            // of its own after indentation.
            Assert.Matches(@"\n +maleModel", ScreensJobTests.Shown(output, "Showroom"));
            Assert.Contains("txtPoint  \"3,000\"", output);
            Assert.Contains("年", output);
            Assert.Contains("ログインボーナス", output);
            Assert.DoesNotContain("[Exception]", SocialJobTests.BeforeQuit(output));
        }

        [Fact]
        public void ScreenManagerOpensOneFullScreenAtATime()
        {
            using var server = new ServerFixture();
            Player.FreshData();
            var output = Player.Run(Steps(Home(), "click Canvas/HomeScreen/btnRace", "wait 1", "show Canvas",
                "click TemplateScreen/btnBack", "wait 1", "click Canvas/HomeScreen/btnEvent", "wait 1", "show Canvas"));
            // Splits at each show Canvas command and keeps the text up to the next prompt: index 0
            // follows the race button, and index 1 follows going back and opening the event
            // screen.
            var shows = output.Split("> show Canvas").Skip(1).Select(part => part.Split("\n> ")[0]).ToArray();
            // The newline plus two-space prefix ties each match to a line that starts with that
            // name at that indent.
            Assert.Contains("\n  MapRaceScreen", shows[0]);
            Assert.DoesNotContain("\n  HomeScreen", shows[0]);
            Assert.Contains("\n  MapEventScreen", shows[1]);
            Assert.DoesNotContain("\n  MapRaceScreen", shows[1]);
            Assert.DoesNotContain("\n  HomeScreen", shows[1]);
        }

        [Fact]
        public void TheOptionsOpenTheLinksAndTheLicenceAndDeleteTheAccount()
        {
            using var server = new ServerFixture();
            Player.FreshData();
            var output = Player.Run(Steps(Home("jiro@example.com", "password3"), "click TemplateScreen/btnOption", "wait 1",
                "click Canvas/OptionScreen/btnPolicy", "click Canvas/OptionScreen/btnService",
                "click Canvas/OptionScreen/btnLicense", "wait 1", "show Canvas/LicenseScreen", "click Canvas/LicenseScreen/btnBack", "wait 1",
                "click TemplateScreen/btnOption", "wait 1", "click Canvas/OptionScreen/btnDelete", "wait 0.5", "show PopupManager",
                "click PopupYesNo(Clone)/buttonYes", "wait 2", "scene"));
            // Policy and terms are clicked back to back with no wait, and each opened link is
            // printed after OpenURL.
            Assert.Contains("OpenURL: http://service.example/privacypolicy/", output);
            Assert.Contains("OpenURL: https://service.example/terms/", output);
            Assert.Contains("LicenseScreen", output);
            Assert.Contains("退会確認", output);
            Assert.Contains("scene: TitleScene", output);
            // The server's own log shows that the delete reached it, beyond the return to the
            // title scene.
            Assert.Contains(server.Log, line => line.Contains("deleted user 3"));
        }

        [Fact]
        public void AVolumeAndTheResolutionAreKeptAcrossARestart()
        {
            using var server = new ServerFixture();
            Player.FreshData();
            // First run: music goes to 0.6 and the resolution drop-down to index 2, and OK
            // confirms both.
            Player.Run(Steps(Home(), "click TemplateScreen/btnOption", "wait 1", "select Canvas/OptionScreen/musicSlider 0.6",
                "select Canvas/OptionScreen/resolutionDropDown 2", "click Canvas/OptionScreen/btnOK", "wait 1"));
            // Second run on the same data folder without FreshData: the start screen's remember-me
            // button logs in with nothing typed, so the options open with the values saved by the
            // first run.
            var output = Player.Run(Steps(new[] { "wait 2", "click StartScreen/Group/RememberMe/btnStart", "wait 4", "click TopScreen/btnHome", "wait 3" },
                "click TemplateScreen/btnOption", "wait 1", "show Canvas/OptionScreen"));
            Assert.Contains("isFullScreen: True - 1280p", output);
            // Of the four entries, index 2 reads 720p.
            Assert.Contains("[dropdown 2: \"720p\" of 4]", output);
            Assert.Contains("musicSlider  [slider 0.6 of 0..1]", output);
        }
    }
}
