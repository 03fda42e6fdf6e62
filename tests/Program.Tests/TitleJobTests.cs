using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Networking;
using StandIn.Server;
using Xunit;

namespace Program.Tests
{
    /// <summary>The title scene's jobs from the program's start, against the server in-process (J1 to J5).</summary>
    public class TitleJobTests
    {
        const string Login = "StartScreen/Group/Login/";
        const string Reset = "StartScreen/Group/ForgetPasswordScreen/";
        const string Ok = "click PopupManager/container/PopupOnlyOK(Clone)/buttonYes";
        const string Popup = "show PopupManager/container";

        [Fact]
        public void J1_ANewerAssetVersionOffersTheDownloadThenTheLogin()
        {
            Player.FreshData();
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "program-tests", Guid.NewGuid().ToString("N"))).FullName;
            var seed = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.json")));
            seed["appVersions"].AsArray().Add(new JsonObject
            {
                ["title"] = "アップデート", ["content"] = "新しいデータがあります。", ["applicationVersion"] = "1.0.1",
                ["assetVersion"] = "1.0.0", ["assetHash"] = "build-1.0.1", ["environment"] = "development", ["platform"] = "",
                ["assets"] = "[{\"path\":\"build-1.0.1/courses.bundle\",\"folderPath\":\"build-1.0.1\",\"size\":3000}]",
                ["startDate"] = "now-1d", ["mode"] = 2
            });
            File.WriteAllText(Path.Combine(dir, "seed.json"), seed.ToJsonString());
            var bundles = Directory.CreateDirectory(Path.Combine(dir, "assets", "AssetBundle", "MAC", "build-1.0.1")).FullName;
            File.WriteAllBytes(Path.Combine(bundles, "1.0.0.bundle"), new byte[100]);
            File.WriteAllBytes(Path.Combine(bundles, "courses.bundle"), new byte[3000]);

            var previous = Api.Config;
            using var server = StandInServer.Start(new[] { "--urls", "http://127.0.0.1:0", "--seed", Path.Combine(dir, "seed.json"), "--assets", Path.Combine(dir, "assets") }, _ => { });
            Api.Config = new ApiConfig { Domain = server.Url };
            try
            {
                var output = Script.Run("wait 3", "show StartScreen/UpdateScreen", "click StartScreen/UpdateScreen/container/btnUpdate", "wait 0.5",
                    "show StartScreen/UpdateScreen", "click StartScreen/UpdateScreen/container/btnUpdate", "wait 3", "show StartScreen", "show ShowVersionText");

                Assert.Contains("txtContent  \"新しいデータがあります。\"", output);
                Assert.Contains("更新データ（3.0KB）をダウンロードします。", output);
                Assert.Contains("Assethash: build-1.0.1", output);
                Assert.Contains("\"Ver.1.0.1\"", output);
                Assert.Contains("    Login  [image]", output);
                Assert.Equal(3000, new FileInfo(Path.Combine(Environment.GetEnvironmentVariable("PROGRAM_DATA"), "Assets", "build-1.0.1", "courses.bundle")).Length);
            }
            finally
            {
                Api.Config = previous;
            }
        }

        [Fact]
        public void J2_LoginFailsOnAnEmptyFieldAndAWrongPasswordThenReachesTopAndStartLogsInAgain()
        {
            Player.FreshData();
            using var server = new ServerFixture();
            var first = Script.Run("wait 3", "show StartScreen/Group", "click " + Login + "btnLogin", "wait 1", Popup, Ok, "wait 0.5",
                "type " + Login + "inputUserID rider@example.com", "type " + Login + "inputPassword wrong", "click " + Login + "btnLogin", "wait 2", Popup, Ok,
                "wait 0.5", "type " + Login + "inputPassword password1", "click " + Login + "btnLogin", "wait 3", "scene");
            var again = Script.Run("wait 3", "show StartScreen/Group", "click StartScreen/Group/RememberMe/btnStart", "wait 3", "scene");
            Assert.Equal("password1", UnityEngine.PlayerPrefs.GetString("USER_PASSWORD", ""));
            // Without remember-me, the login keeps no password.
            Player.FreshData();
            Script.Run("wait 3", "toggle " + Login + "toggleRememberMe off", "type " + Login + "inputUserID rider@example.com",
                "type " + Login + "inputPassword password1", "click " + Login + "btnLogin", "wait 3");
            Assert.Equal("", UnityEngine.PlayerPrefs.GetString("USER_PASSWORD", ""));

            Assert.Contains("  Login  [image]", first);
            Assert.DoesNotContain("  RememberMe  [image]", first);
            Assert.Contains("message  \"すべてのフィールドに入力してください。\"", first);
            Assert.Contains("message  \"メールアドレスまたはパスワードが正しくありません\"", first);
            Assert.Contains("title  \"ログインに失敗しました!\"", first);
            Assert.Contains("scene: TopScene", first);
            Assert.Contains("txtNickName  \"たろう\"", again);
            Assert.Contains("scene: TopScene", again);
        }

        [Fact]
        public void J2_AnUnauthorizedSessionReturnsToTheLoginPanelAtOnce()
        {
            Player.FreshData();
            using var server = new ServerFixture();
            var output = Script.Run("wait 3", "type " + Login + "inputUserID rider@example.com", "type " + Login + "inputPassword password1",
                "click " + Login + "btnLogin", Script.When("TopScene", () => ErrorResolver.CallError("認証エラー", StringManager.LOGIN_ANOTHER, 401)),
                Popup, Ok, "wait 1", "scene", "show StartScreen");

            Assert.Contains("message  \"" + StringManager.LOGIN_ANOTHER.Replace("\n", "\\n") + "\"", output);
            Assert.Contains("scene: TitleScene", output);
            Assert.Contains("    Login  [image]", output);
            // The title's loading (settings, versions, master data) ran once: at the start, not on the way back.
            Assert.Single(output.Split("Addressables: asset version").Skip(1));
            Assert.Equal(0, new ErrorResolver().CurrentErrorCode);
        }

        [Fact]
        public void J3_SocialLoginTakesAKnownAccountToTopAndANewOneToRegistration()
        {
            Player.FreshData();
            using var server = new ServerFixture();
            const string page = "StartScreen/Webview/CanvasWebViewPrefab/Page/";
            // Closed and opened again, the sign-in page still logs in once.
            var known = Script.Run("wait 3", "click " + Login + "Google", "wait 1", "click StartScreen/Webview/btnClose", "wait 0.5",
                "click " + Login + "Google", "wait 1", "show StartScreen/Webview",
                "type " + page + "email rider@example.com", "click " + page + "login", "wait 3", "scene");
            Player.FreshData();
            var fresh = Script.Run(new object[] { "wait 3", "click " + Login + "Twitter", "wait 1",
                "type " + page + "email someone.new@example.com", "click " + page + "login", "wait 2", "scene", "show RegisterScreen" }
                .Concat(FromPassword("けんた")).ToArray());

            Assert.Contains("Title  \"Google にログイン\"", known);
            Assert.Single(known.Split("res: {\"email\":\"rider@example.com\",\"provider\":\"google\"}").Skip(1));
            Assert.Contains("scene: TopScene", known);
            Assert.Contains("scene: Register", fresh);
            Assert.Contains("  NewAccount1Screen", fresh);
            Assert.DoesNotContain("NewAccount0Screen", fresh);
            // Registered with the signed-in e-mail, the new account logs in with it.
            Assert.Contains("<b>けんた</b>", fresh);
            Assert.Contains("scene: TopScene", fresh);
        }

        /// <summary>The registration's steps from the password on, through the register button and its popup.</summary>
        static object[] FromPassword(string nickname)
        {
            const string r = "RegisterScreen/";
            const string next = "click RegisterScreen/btnNext";
            return new object[] {
                "type " + r + "NewAccount1Screen/inputPassword Sakura1!", "type " + r + "NewAccount1Screen/inputConfirmPassword Sakura1!", next, "wait 0.5",
                "click " + r + "NewAccount2_0Screen/female", next, "wait 0.5",
                "select " + r + "NewAccount2Screen/dpYear 30", "select " + r + "NewAccount2Screen/dpMonth 4", "select " + r + "NewAccount2Screen/dpDay 1", next, "wait 0.5",
                next, "wait 0.5", "type " + r + "NewAccount3Screen/inputNickname " + nickname, "click " + r + "NewAccount3Screen/scrollIcon/content/IconItem[2]/btnClick",
                next, "wait 1", next, "wait 1", "select " + r + "NewAccount4Screen_Bike/slider_color 0.6",
                "click " + r + "btnRegister", "wait 2", Popup, Ok, "wait 4", "scene" };
        }

        [Fact]
        public void J4_ARegistrationFromTheTitleCreatesTheAccountAndLogsItIn()
        {
            Player.FreshData();
            using var server = new ServerFixture();
            const string r = "RegisterScreen/";
            const string next = "click RegisterScreen/btnNext";
            var output = Script.Run(new object[] { "wait 3", "click " + Login + "btnRegister", "wait 1",
                "type " + r + "NewAccount0Screen/inputEmail sakura@example", "type " + r + "NewAccount0Screen/inputConfirmEmail sakura@example", next, "wait 1", Popup, Ok,
                "type " + r + "NewAccount0Screen/inputEmail sakura@example.com", "type " + r + "NewAccount0Screen/inputConfirmEmail sakura@example.com", next, "wait 1",
                Script.Type(r + "NewAccount0_1Screen/inputToken", () => server.Server.MailToken("sakura@example.com")), next, "wait 1" }
                .Concat(FromPassword("さくら")).ToArray());

            Assert.Contains("message  \"メールアドレスの形式が正しくありません\"", output);
            Assert.Contains("message  \"登録に成功しました！\"", output);
            Assert.Contains("<b>さくら</b>", output);
            Assert.Contains("scene: TopScene", output);
            // The bike's frame colour is the hue chosen.
            Assert.Equal("0.6", RuntimeData.user.info.garage.bicycleFrameColor);
            // The register scene shows its rider model (the shipped characters hold its avatar).
            Assert.DoesNotContain("[Exception]", SocialJobTests.BeforeQuit(output));
        }

        [Fact]
        public void J5_APasswordResetByMailTokenThenTheLoginWithTheNewPassword()
        {
            Player.FreshData();
            using var server = new ServerFixture();
            var output = Script.Run("wait 3", "click " + Login + "btnResetPassword", "wait 1",
                "type " + Reset + "PW_Getmail/inputMail Hanako@example.com", "click " + Reset + "btnNext", "wait 1",
                Script.Type(Reset + "Token/inputToken", () => server.Server.MailToken("hanako@example.com")), "click " + Reset + "btnNext", "wait 1",
                "show " + Reset + "PW_GetPassword", "type " + Reset + "PW_GetPassword/newPW Hanako2!", "type " + Reset + "PW_GetPassword/confirmPW Hanako2!",
                "click " + Reset + "btnNext", "wait 1", Popup, Ok, "wait 1",
                "type " + Login + "inputUserID hanako@example.com", "type " + Login + "inputPassword password2", "click " + Login + "btnLogin", "wait 2", Popup, Ok,
                "wait 0.5", "type " + Login + "inputPassword Hanako2!", "click " + Login + "btnLogin", "wait 3", "scene");

            Assert.Contains("RecoveryMail  \"Hanako@example.com\"", output);
            Assert.Contains("message  \"パスワードを変更しました。新しいパスワードでログインしてください。\"", output);
            Assert.Contains("message  \"メールアドレスまたはパスワードが正しくありません\"", output);
            Assert.Contains("<b>はなこ</b>", output);
            Assert.Contains("scene: TopScene", output);
        }
    }
}
