/*
 * Each test starts the server from the seed, sometimes changed first, drives a logged-in player
 * through the mail or friend screens with one scripted Run, and reads the printed `show` blocks in
 * order through Shows. The two tests that end with Api checks log in again through the fixture,
 * which starts with nobody logged in. They then read what the server stored, to confirm what the
 * screens showed.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using Networking;
using StandIn.Server;
using UnityEngine.Host;
using Xunit;
using static Program.Tests.SocialJobTests;

namespace Program.Tests
{
    /// <summary>
    /// The rules that mail and friends rest on, through the program's own screens from the start and its Api: the mail
    /// box pages in steps of 30, opening a mail marks it read (its points are taken once, by the detail or "receive
    /// all"), and a friend request is accepted (1) or denied (2) once, by the one who received it.
    /// </summary>
    public class SocialRuleTests
    {
        [Fact]
        public void TheMailBoxPagesInStepsOf30()
        {
            // The seed gains 65 notices, so with the seed's own three mails the box holds 68:
            // pages 1-30, 31-60 and 61-68, the last one with 8 rows.
            using var server = new ServerFixture(seed =>
            {
                var mails = seed["mails"].AsArray();
                for (var i = 1; i <= 65; i++)
                    mails.Add(new JsonObject
                    {
                        ["id"] = 100 + i, ["userId"] = 1, ["senderName"] = "運営事務局", ["senderIconId"] = 0, ["title"] = $"お知らせ{i}",
                        ["content"] = "", ["status"] = 1, ["emailDate"] = $"now-{10 + i}d", ["point"] = 0, ["pointNumber"] = 0, ["pointReceiptStatus"] = 0,
                    });
            });
            // Each show line yields one block in Shows, so indices 0 to 4 are the pages in click
            // order, and the third Next is clicked on the last page.
            var output = Run("rider@example.com", "password1",
                "click TemplateScreen/btnMail", "wait 1", "show " + MailBox,
                "click " + MailBox + "/Next", "wait 1", "show " + MailBox,
                "click " + MailBox + "/Next", "wait 1", "show " + MailBox,
                "click " + MailBox + "/Next", "wait 1", "show " + MailBox,
                "click " + MailBox + "/Prev", "wait 1", "show " + MailBox);
            var shows = Shows(output);
            // Each listed mail prints one mailName line, so counting those lines gives the number
            // of rows on the page.
            int Rows(string show) => show.Split('\n').Count(line => line.Contains("mailName"));

            Assert.Contains("PageText  \"1-30/68行\"", shows[0]);
            Assert.Equal(30, Rows(shows[0]));
            Assert.Contains("Prev  [button, off]", shows[0]);
            Assert.Contains("Next  [button]", shows[0]);
            // As asserted, the three seed mails list before the notices, so page 1 holds お知らせ1 to
            // 27, page 2 starts at お知らせ28, and page 3 holds お知らせ58 to 65.
            Assert.Contains("mailName  \"お知らせ27\"", shows[0]);
            Assert.DoesNotContain("mailName  \"お知らせ28\"", shows[0]);

            Assert.Contains("PageText  \"31-60/68行\"", shows[1]);
            Assert.Equal(30, Rows(shows[1]));
            Assert.Contains("Prev  [button]", shows[1]);
            Assert.Contains("mailName  \"お知らせ28\"", shows[1]);

            Assert.Contains("PageText  \"61-68/68行\"", shows[2]);
            Assert.Equal(8, Rows(shows[2]));
            Assert.Contains("Next  [button, off]", shows[2]);
            Assert.Contains("mailName  \"お知らせ65\"", shows[2]);
            // No page beyond the last.
            Assert.Contains("PageText  \"61-68/68行\"", shows[3]);
            // Prev from the last page returns to 31-60, not to the first page.
            Assert.Contains("PageText  \"31-60/68行\"", shows[4]);
        }

        [Fact]
        public async Task OpeningAMailMarksItReadAndItsPointsAreTakenOnce()
        {
            using var server = new ServerFixture();
            // Row 1 is the login bonus and row 0 is a friend request. The bonus is opened and
            // closed, opened again to receive from the detail, then closed for receive all and
            // opened once more.
            var output = Run("rider@example.com", "password1",
                "click TemplateScreen/btnMail", "wait 1", "click " + Row(MailBox, 1), "wait 1", "show " + MailBox + "/MailDetail",
                "click " + MailBox + "/MailDetail/panel/btnClose", "wait 1", "show " + Row(MailBox, 1), "show TemplateScreen",
                "click " + Row(MailBox, 1), "wait 1", "click " + MailBox + "/MailDetail/panel/btnReceive", "wait 2",
                "show " + MailBox + "/MailDetail", "show TemplateScreen",
                "click " + MailBox + "/MailDetail/panel/btnClose", "click " + MailBox + "/btnReceiveAll", "wait 3",
                "click " + Row(MailBox, 1), "wait 1", "show " + MailBox + "/MailDetail", "show TemplateScreen");
            // Indices: 0 is the first detail and 1 the bonus row; 2 is the top bar after closing;
            // 3 and 4 come after receiving in the detail; 5 and 6 come after receive all and
            // reopening.
            var shows = Shows(output);

            // Opened: read (its row is checked, one unread is left), its points not yet taken.
            Assert.Contains("txtTitle  \"ログインボーナス\"", shows[0]);
            Assert.Contains("txtPoint  \"100 Point\"", shows[0]);
            Assert.Contains("btnReceive  [button]", shows[0]);
            // Once the mail is read, its row prints an indented checker line.
            Assert.Contains("\n  checker", shows[1]);
            Assert.Contains("txtMailCount  \"1\"", shows[2]);
            // 3,000 before and 3,100 after is the bonus's 100 points added once; taking them twice
            // would show 3,200.
            Assert.Contains("txtPoint  \"3,000\"", shows[2]);
            // Received from the detail: the button goes, the points come; neither "receive all" nor the detail
            // takes them twice.
            Assert.DoesNotContain("btnReceive", shows[3]);
            Assert.Contains("txtPoint  \"3,100\"", shows[4]);
            Assert.DoesNotContain("btnReceive", shows[5]);
            Assert.Contains("txtPoint  \"3,100\"", shows[6]);

            await server.Login();
            // The stored mail has status 1 for read and pointReceiptStatus 1 for taken, which
            // matches what the screens showed.
            var bonus = (await Api.User.GetMailInfo(30, 0)).Single(m => m.title == "ログインボーナス");
            Assert.Equal(1, bonus.status);
            Assert.Equal(1, bonus.pointReceiptStatus);
            // 3100 on the freshly logged-in user shows that the server, not only the screen, added
            // the bonus once.
            Assert.Equal(3100, RuntimeData.user.info.point);
        }

        [Fact]
        public async Task ARequestIsAcceptedOrDeniedOnceByTheOneWhoReceivedIt()
        {
            // Two requests wait for the rider: じろう's (in the seed) and はなこ's.
            using var server = new ServerFixture(seed =>
            {
                // This adds a second unanswered request, from はなこ, whose mail id 6 is the mailId
                // of the friend link added below.
                seed["mails"].AsArray().Add(new JsonObject
                {
                    ["id"] = 6, ["userId"] = 1, ["senderName"] = "はなこ", ["senderIconId"] = 2, ["title"] = "フレンド申請",
                    ["content"] = "はなこさんからフレンド申請が届きました。", ["status"] = 0, ["emailDate"] = "now-1h",
                    ["point"] = 0, ["pointNumber"] = 0, ["pointReceiptStatus"] = 0,
                });
                // The link runs from userId 2 (はなこ) to receivedId 1 (the rider), and its status 0
                // is neither the accepted 1 nor the denied 2.
                seed["friendLinks"].AsArray().Add(new JsonObject
                {
                    ["id"] = 3, ["userId"] = 2, ["receivedId"] = 1, ["status"] = 0, ["mailId"] = 6, ["createdDate"] = "now-1h",
                });
            });
            var output = Run("rider@example.com", "password1",
                "click TemplateScreen/btnFriend", "wait 1", "click " + FriendList + "/btnRequestReceived", "wait 1", "show " + RequestList,
                // はなこ's request (the second row) is accepted, じろう's denied.
                "click " + Row(RequestList, 1), "wait 1", "show " + RequestList + "/requestDetail", "click " + RequestList + "/requestDetail/btnYes", "wait 2",
                "click " + FriendList + "/btnRequestReceived", "wait 1", "click " + Row(RequestList, 0), "wait 1",
                "click " + RequestList + "/requestDetail/btnNo", "wait 2", "show " + FriendList,
                // Answered requests are checked and offer neither answer again.
                "click " + FriendList + "/btnRequestReceived", "wait 1", "show " + RequestList,
                "click " + Row(RequestList, 0), "wait 1", "show " + RequestList + "/requestDetail",
                "click " + RequestList + "/requestDetail/btnClose", "click " + Row(RequestList, 1), "wait 1", "show " + RequestList + "/requestDetail");
            var shows = Shows(output);

            // Both requests are listed, and neither row is checked yet.
            Assert.Equal(2, shows[0].Split('\n').Count(line => line.Contains("Nickname")));
            Assert.DoesNotContain("Checker", shows[0]);
            Assert.Contains("Sender  \"送信者：はなこ\"", shows[1]);
            Assert.Contains("btnYes  [button]", shows[1]);
            Assert.Contains("btnNo  [button]", shows[1]);
            // After はなこ is accepted and じろう denied, only はなこ is a friend, and no request badge
            // remains because no request is still waiting.
            Assert.Contains("nickname  \"はなこ\"", shows[2]);
            Assert.DoesNotContain("nickname  \"じろう\"", shows[2]);
            Assert.DoesNotContain("requestBadge", shows[2]);
            // Both answered rows now print a Checker line.
            Assert.Equal(2, shows[3].Split('\n').Count(line => line.Trim() == "Checker"));
            foreach (var detail in new[] { shows[4], shows[5] })
            {
                Assert.DoesNotContain("btnYes", detail);
                Assert.DoesNotContain("btnNo", detail);
            }

            await server.Login();
            var received = await Api.User.GetFriendInvite();
            // userId 2 is はなこ, accepted; userId 3 is the seeded じろう, denied.
            Assert.Equal(1, received.Single(invite => invite.userId == 2).status);
            Assert.Equal(2, received.Single(invite => invite.userId == 3).status);
            // Only user 2 is a friend, so the denial added nobody.
            Assert.Equal(new[] { 2 }, (await Api.User.GetFriendInfo()).Select(friend => friend.userId).ToArray());
            // An answered request cannot be answered again.
            Assert.False(await Api.User.PutFriendAccept(new PutFriendAccept.PutObject { ReceivedId = 3 }));
        }
    }
}
