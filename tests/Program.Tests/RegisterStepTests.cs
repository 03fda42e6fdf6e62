/*
 * Drives the Register scene through a command script against an in-process server and checks the
 * popups it prints. Step appends a click on Next, printing the popup and dismissing it to a step's
 * own inputs, so each Step call must produce exactly one popup message. Messages pulls those
 * messages out of the printed output in order, which lets a whole run be checked with one ordered
 * comparison. The password test builds the change screen on its own through UiScene and ends by
 * logging in with the new password through the API.
 */
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    /// <summary>The checks of each registration step in the Register scene, and the password change, against the server in-process.</summary>
    public class RegisterStepTests
    {
        const string R = "RegisterScreen/";
        const string Next = "click RegisterScreen/btnNext";
        /// <summary>
        /// Dismisses the one-button popup; a Step that raises no popup leaves this click with
        /// nothing to hit.
        /// </summary>
        const string Ok = "click PopupManager/container/PopupOnlyOK(Clone)/buttonYes";
        const string Popup = "show PopupManager/container";

        /// <summary>
        /// Takes the text between the quotes after each "message  " label; Singleline lets a
        /// message span lines, and the lazy match stops at the first closing quote so two messages
        /// never merge.
        /// </summary>
        static string[] Messages(string output) =>
            Regex.Matches(output, "message  \"(.*?)\"", RegexOptions.Singleline).Select(m => m.Groups[1].Value).ToArray();

        /// <summary>
        /// Each step ends with Next, a one-second wait for the check, printing the popup so its
        /// message reaches the output, then OK and a short wait before the next input.
        /// </summary>
        static string[] Step(params string[] commands) => commands.Concat(new[] { Next, "wait 1", Popup, Ok, "wait 0.3" }).ToArray();

        [Fact]
        public void EachStepRefusesItsMistakesBeforeGoingOn()
        {
            Player.FreshData();
            using var server = new ServerFixture();
            string Mail(string a, string b) => $"type {R}NewAccount0Screen/inputEmail {a}\ntype {R}NewAccount0Screen/inputConfirmEmail {b}";
            string Pw(string a, string b) => $"type {R}NewAccount1Screen/inputPassword {a}\ntype {R}NewAccount1Screen/inputConfirmPassword {b}";
            // Ten Step calls give the ten expected messages: empty email, mismatched emails, bad
            // format, an address already used, a wrong token, empty password, mismatched
            // passwords, bad password format, a future birth date and an empty nickname. The valid
            // email, real token, valid password and valid date go in with plain Next and no popup.
            // The real token is given as a function over the server's mail, not as a fixed string.
            var lines = new object[] { "wait 0.5" }
                .Concat(Step()).Concat(Step(Mail("a@example.com", "b@example.com"))).Concat(Step(Mail("kei@example", "kei@example")))
                .Concat(Step(Mail("rider@example.com", "rider@example.com")))
                .Concat(new object[] { Mail("kei@example.com", "kei@example.com"), Next, "wait 1" })
                .Concat(Step($"type {R}NewAccount0_1Screen/inputToken 000000x"))
                .Concat(new object[] { Script.Type(R + "NewAccount0_1Screen/inputToken", () => server.Server.MailToken("kei@example.com")), Next, "wait 1" })
                .Concat(Step()).Concat(Step(Pw("Kei12345!", "Kei12345?"))).Concat(Step(Pw("kei12345", "kei12345")))
                .Concat(new object[] { Pw("Kei12345!", "Kei12345!"), Next, "wait 0.3", Next, "wait 0.3" })
                .Concat(Step($"select {R}NewAccount2Screen/dpYear 1", $"select {R}NewAccount2Screen/dpMonth 12", $"select {R}NewAccount2Screen/dpDay 31",
                    $"show {R}NewAccount2Screen"))
                .Concat(new object[] { $"select {R}NewAccount2Screen/dpYear 30", Next, "wait 0.3", Next, "wait 0.5" })
                .Concat(Step())
                .Concat(new object[] { $"type {R}NewAccount3Screen/inputNickname けい", Next, "wait 1", "show RegisterScreen" })
                .ToArray();
            // Splits the multi-line strings from Mail and Pw into single commands; non-string
            // entries, such as the token command, pass through as they are.
            lines = lines.SelectMany(l => l is string s ? s.Split('\n').Cast<object>() : new[] { l }).ToArray();
            // The script starts in the Register scene rather than at the title.
            var output = Script.RunFrom("Register", lines);

            Assert.Equal(new[]
            {
                StringManager.MISSING_VALUE, StringManager.EMAIL_NOT_MATCH, "メールアドレスの形式が正しくありません",
                "入力されたメールアドレスは既に使用されているか存在しません", StringManager.TOKEN_VERIFY_FAIL,
                StringManager.MISSING_VALUE, StringManager.PASSWORD_NOT_MATCH, StringManager.PASSWORD_INVALID_FORMAT,
                "将来の日付は設定できません", StringManager.MISSING_VALUE
            }, Messages(output));
            // The year dropdown prints the current year at index 1, the index the future-date step
            // selected.
            Assert.Contains("dpYear  [dropdown 1: \"" + System.DateTime.Now.Year + "\"", output);
            // Only the output after the last show of RegisterScreen is searched, so the avatar
            // step must be open once the nickname is accepted.
            Assert.Contains("  NewAccount4Screen_Avatar", output.Substring(output.LastIndexOf("> show RegisterScreen", System.StringComparison.Ordinal)));
        }

        [Fact]
        public void ThePasswordChangeChecksTheNewPasswordAndTheCurrentOne()
        {
            Player.FreshData();
            using var server = new ServerFixture();
            // Logs jiro in before the screen opens, so the change acts on jiro's account with
            // password3 as the current password.
            server.Login("jiro@example.com", "password3").GetAwaiter().GetResult();
            const string c = "ChangePasswordScreen/";
            // Each Fill raises and dismisses exactly one popup, like Step above, so four Fills
            // give four messages.
            string Fill(string current, string a, string b) =>
                $"type {c}inputCurrentPassword {current}\ntype {c}PW_GetPassword/newPW {a}\ntype {c}PW_GetPassword/confirmPW {b}\nclick {c}btnChange\nwait 1\n{Popup}\n{Ok}\nwait 0.5";
            // Order: a mismatched confirmation, a badly formed new password, a wrong current
            // password, then the valid change; only the last is meant to go through.
            var output = UiScene.Run(() => Scenes.TitleScene.ChangePassword(Scenes.Build.Canvas()).gameObject.SetActive(true), string.Join("\n", Fill("password3", "Jiro123!", "Jiro124!"), Fill("password3", "jiro", "jiro"), Fill("wrong", "Jiro123!", "Jiro123!"),
                Fill("password3", "Jiro123!", "Jiro123!"), "show Canvas").Split('\n'));

            Assert.Equal(new[] { StringManager.PASSWORD_NOT_MATCH, StringManager.PASSWORD_INVALID_FORMAT, "現在のパスワードが正しくありません。", "パスワードを変更しました。" },
                Messages(output));
            // After the successful change the screen is no longer under the canvas.
            Assert.DoesNotContain("ChangePasswordScreen", output.Substring(output.LastIndexOf("> show Canvas", System.StringComparison.Ordinal)));
            // A login with the new password through the API shows the server stored it; Item1 is
            // the flag the assertion reads.
            var login = Networking.Api.Auth.Login(new PostLoginRequest.PostObject { Email = "jiro@example.com", Password = "Jiro123!" }).GetAwaiter().GetResult();
            Assert.True(login.Item1);
        }
    }
}
