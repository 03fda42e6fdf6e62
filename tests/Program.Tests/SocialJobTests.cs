using System;
using System.Linq;
using Xunit;
using static Program.Tests.TopSceneJobTests;

namespace Program.Tests
{
    /// <summary>
    /// J13 (mail) and J14 (friends) from the start, logged in through the title screen and on through the top scene
    /// into the home scene, with two accounts on the server's fixture.
    /// </summary>
    public class SocialJobTests
    {
        internal const string MailBox = "Canvas/MailScreen";
        internal const string FriendList = "Canvas/FriendScreen";
        internal const string RequestList = "Canvas/RequestFriendScreen";
        internal const string SearchBox = "Canvas/SearchPlayerScreen";

        internal static string Row(string screen, int index) => $"{screen}/scroll/content/Item[{index}]";

        /// <summary>A fresh start (no remembered account), logged in as the given user, on to the home scene.</summary>
        internal static string Run(string email, string password, params string[] lines)
        {
            Player.FreshData();
            return Player.Run(Steps(HomeJobTests.Home(email, password), lines));
        }

        /// <summary>What the `show` commands printed, in order.</summary>
        internal static string[] Shows(string output) =>
            output.Split("\n> show ").Skip(1).Select(part => part.Split("\n> ")[0]).ToArray();

        /// <summary>What the run printed before it was told to quit (the shutdown is not the jobs' part).</summary>
        internal static string BeforeQuit(string output) => output.Substring(0, Math.Max(0, output.LastIndexOf("> quit", StringComparison.Ordinal)));

        [Fact]
        public void J13_TheMailBoxListsTheMailShowsTheUnreadCountOpensOneAndReceivesAllItsPoints()
        {
            using var server = new ServerFixture();
            var output = Run("rider@example.com", "password1",
                "show TemplateScreen", "click TemplateScreen/btnMail", "wait 1", "show " + MailBox,
                // The newest first: じろう's friend request (unread), the login bonus (unread, 100 points), the notice (read).
                "click " + Row(MailBox, 0), "wait 1", "show " + MailBox + "/MailDetail", "click " + MailBox + "/MailDetail/panel/btnClose",
                "wait 1", "show TemplateScreen",
                "click " + MailBox + "/btnReceiveAll", "wait 1", "show " + MailBox + "/NotiPanel", "wait 2", "show TemplateScreen", "show " + MailBox);
            var shows = Shows(output);

            Assert.Contains("txtMailCount  \"2\"", shows[0]);
            Assert.Contains("PageText  \"1-3/3行\"", shows[1]);
            Assert.Matches("mailName  \"フレンド申請\"\\n\\s+mailTime  \"[^\"]+\"\\n\\s+Item[^\\n]*\\n\\s+mailName  \"ログインボーナス\"\\n\\s+mailTime  \"[^\"]+\"\\n\\s+Item[^\\n]*\\n\\s+mailName  \"メンテナンスのお知らせ\"\\n\\s+mailTime  \"[^\"]+\"\\n\\s+checker", shows[1]);
            Assert.Contains("txtSender  \"送信者：じろう\"", shows[2]);
            Assert.Contains("txtContent  \"一緒に走りましょう！\"", shows[2]);
            Assert.Contains("txtMailCount  \"1\"", shows[3]);
            Assert.Contains("NotiText  \"100Pointが受け取りました\"", shows[4]);
            Assert.Contains("txtPoint  \"3,100\"", shows[5]);
            Assert.DoesNotContain("mailBadge", shows[5]);
            Assert.Equal(3, shows[6].Split('\n').Count(line => line.Trim() == "checker"));
            Assert.DoesNotContain("[Exception]", BeforeQuit(output));
        }

        [Fact]
        public void J14_ARiderFindsAPlayerAndAsksAndTheOtherReadsTheMailAndAcceptsSoBothListTheOther()
        {
            using var server = new ServerFixture();
            var rider = Run("rider@example.com", "password1",
                "click TemplateScreen/btnFriend", "wait 1", "show " + FriendList,
                "click " + FriendList + "/btnSearch", "wait 1",
                "type " + SearchBox + "/searchBox だれもいない", "click " + SearchBox + "/btnSearch", "wait 1", "show " + SearchBox,
                "type " + SearchBox + "/searchBox はな", "click " + SearchBox + "/btnSearch", "wait 1", "show " + SearchBox,
                "click " + Row(SearchBox, 0), "wait 2", "click Canvas/PlayerDetailScreen/btnSendFriendReq", "wait 1",
                "show Canvas/PlayerDetailScreen/Noti", "wait 2",
                "click TemplateScreen/btnFriend", "wait 1", "click " + FriendList + "/btnRequestSent", "wait 1", "show " + RequestList,
                // じろう's detail, then at once the rider's own: his icon, then only the rider's history.
                "click Canvas/PlayerDetailScreen/btnClose", "wait 1", "click TemplateScreen/btnFriend", "wait 1", "click " + FriendList + "/btnSearch",
                "wait 1", "type " + SearchBox + "/searchBox ろう",
                "click " + SearchBox + "/btnSearch", "wait 1", "click " + Row(SearchBox, 0), "wait 2", "show Canvas/PlayerDetailScreen",
                "click " + Row(SearchBox, 0), "click BottomHomeManager/btnPlayer", "wait 2", "show Canvas/PlayerDetailScreen");
            var hanako = Run("hanako@example.com", "password2",
                "show TemplateScreen", "click TemplateScreen/btnMail", "wait 1", "click " + Row(MailBox, 0), "wait 1", "show " + MailBox + "/MailDetail",
                "click " + MailBox + "/MailDetail/panel/btnClose", "click " + MailBox + "/btnBack", "wait 1",
                "click TemplateScreen/btnFriend", "wait 1", "show " + FriendList, "click " + FriendList + "/btnRequestReceived", "wait 1", "show " + RequestList,
                "click " + Row(RequestList, 0), "wait 1", "show " + RequestList + "/requestDetail",
                "click " + RequestList + "/requestDetail/btnYes", "wait 2", "show " + FriendList);
            var after = Run("rider@example.com", "password1",
                "click TemplateScreen/btnFriend", "wait 1", "show " + FriendList, "click " + FriendList + "/btnRequestSent", "wait 1", "show " + RequestList);
            var r = Shows(rider);
            var h = Shows(hanako);
            var a = Shows(after);

            // The rider has no friend yet, and じろう's request waits.
            Assert.Contains("textHolder  \"フレンドがいません。\"", r[0]);
            Assert.Contains("txtRequestCount  \"1\"", r[0]);
            // Nobody by that name; はなこ is found with her own rank (ブロンズ), not the rider's (シルバー).
            Assert.Contains("NoneText  \"該当するプレイヤーがいません。\"", r[1]);
            Assert.DoesNotContain("NoneText", r[2]);
            Assert.Contains("Nickname  \"はなこ\"", r[2]);
            Assert.Contains("spriteRank  [image: rank_02]", r[2]);
            // The sent list that opens at once holds the request just sent.
            Assert.Contains("Nickname  \"はなこ\"", r[4]);
            Assert.Contains("imgIcon  [image: user_icon_04]", r[5]);
            Assert.Single(r[6].Split("HistorySlot(Clone)").Skip(1));
            Assert.Contains("imgIcon  [image: user_icon_01]", r[6]);

            Assert.Contains("txtMailCount  \"1\"", h[0]);
            Assert.Contains("txtTitle  \"フレンド申請\"", h[1]);
            Assert.Contains("txtSender  \"送信者：たろう\"", h[1]);
            Assert.Contains("txtContent  \"たろうさんからフレンド申請が届きました。\"", h[1]);
            Assert.Contains("txtRequestCount  \"1\"", h[2]);
            Assert.Contains("titleScreen  \"", h[3]);
            Assert.Contains("Nickname  \"たろう\"", h[3]);
            Assert.Contains("Sender  \"送信者：たろう\"", h[4]);
            Assert.Contains("btnYes  [button]", h[4]);
            Assert.Contains("btnNo  [button]", h[4]);
            Assert.Contains("nickname  \"たろう\"", h[5]);
            Assert.Contains("nickname  \"じろう\"", h[5]);
            Assert.DoesNotContain("requestBadge", h[5]);

            Assert.Contains("nickname  \"はなこ\"", a[0]);
            // The sent request is answered: its row is checked.
            Assert.Matches("Nickname  \"はなこ\"[\\s\\S]*Checker", a[1]);
            Assert.DoesNotContain("[Exception]", BeforeQuit(rider) + BeforeQuit(hanako) + BeforeQuit(after));
        }
    }
}
