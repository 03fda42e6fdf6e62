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
            using var server = new SeededServer(seed =>
            {
                var mails = seed["mails"].AsArray();
                for (var i = 1; i <= 65; i++)
                    mails.Add(new JsonObject
                    {
                        ["id"] = 100 + i, ["userId"] = 1, ["senderName"] = "運営事務局", ["senderIconId"] = 0, ["title"] = $"お知らせ{i}",
                        ["content"] = "", ["status"] = 1, ["emailDate"] = $"now-{10 + i}d", ["point"] = 0, ["pointNumber"] = 0, ["pointReceiptStatus"] = 0,
                    });
            });
            var output = Run("rider@example.com", "password1",
                "click TemplateScreen/btnMail", "wait 1", "show " + MailBox,
                "click " + MailBox + "/Next", "wait 1", "show " + MailBox,
                "click " + MailBox + "/Next", "wait 1", "show " + MailBox,
                "click " + MailBox + "/Next", "wait 1", "show " + MailBox,
                "click " + MailBox + "/Prev", "wait 1", "show " + MailBox);
            var shows = Shows(output);
            int Rows(string show) => show.Split('\n').Count(line => line.Contains("mailName"));

            Assert.Contains("PageText  \"1-30/68行\"", shows[0]);
            Assert.Equal(30, Rows(shows[0]));
            Assert.Contains("Prev  [button, off]", shows[0]);
            Assert.Contains("Next  [button]", shows[0]);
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
            Assert.Contains("PageText  \"31-60/68行\"", shows[4]);
        }

        [Fact]
        public async Task OpeningAMailMarksItReadAndItsPointsAreTakenOnceFromTheDetail()
        {
            using var server = new ServerFixture();
            var opened = Run("rider@example.com", "password1",
                "click TemplateScreen/btnMail", "wait 1", "click " + Row(MailBox, 1), "wait 1", "show " + MailBox + "/MailDetail",
                "click " + MailBox + "/MailDetail/panel/btnClose", "wait 1", "show " + Row(MailBox, 1), "show TemplateScreen");
            await server.Login();
            var bonus = (await Api.User.GetMailInfo(30, 0)).Single(m => m.title == "ログインボーナス");
            var pointsAfterOpening = RuntimeData.user.info.point;

            var received = Run("rider@example.com", "password1",
                "click TemplateScreen/btnMail", "wait 1", "click " + Row(MailBox, 1), "wait 1",
                "click " + MailBox + "/MailDetail/panel/btnReceive", "wait 2", "show " + MailBox + "/MailDetail", "show TemplateScreen",
                "click " + MailBox + "/MailDetail/panel/btnClose", "click " + MailBox + "/btnReceiveAll", "wait 3",
                "click " + Row(MailBox, 1), "wait 1", "show " + MailBox + "/MailDetail", "show TemplateScreen");
            await server.Login();
            var o = Shows(opened);
            var r = Shows(received);

            // Opened: read (its row is checked, one unread is left), its points not yet taken.
            Assert.Contains("btnReceive  [button]", o[0]);
            Assert.Contains("txtPoint  \"100 Point\"", o[0]);
            Assert.Contains("checker", o[1]);
            Assert.Contains("txtMailCount  \"1\"", o[2]);
            Assert.Equal(1, bonus.status);
            Assert.Equal(0, bonus.pointReceiptStatus);
            Assert.Equal(3000, pointsAfterOpening);

            // Received from the detail: the button goes, the points come; neither the detail nor "receive all" takes them twice.
            Assert.DoesNotContain("btnReceive", r[0]);
            Assert.Contains("txtPoint  \"3,100\"", r[1]);
            Assert.DoesNotContain("btnReceive", r[2]);
            Assert.Contains("txtPoint  \"3,100\"", r[3]);
            Assert.Equal(3100, RuntimeData.user.info.point);
        }

        [Fact]
        public async Task ARequestIsAcceptedOrDeniedOnceByTheOneWhoReceivedIt()
        {
            using var server = new ServerFixture();
            await server.Login();
            Assert.True(await Api.User.SendFriendReqeust(new SendFriendRequest.PostObject { ReceivedId = 2, Title = "string", content = "string" }));
            // A second request to the same player while the first waits is refused.
            Assert.False(await Api.User.SendFriendReqeust(new SendFriendRequest.PostObject { ReceivedId = 2, Title = "string", content = "string" }));
            Assert.Equal(0, (await Api.User.GetFriendRequest()).Single(request => request.receivedId == 2).status);

            // はなこ accepts the rider's request; the rider denies じろう's, then opens it again.
            Run("hanako@example.com", "password2",
                "click TemplateScreen/btnFriend", "wait 1", "click " + FriendList + "/btnRequestReceived", "wait 1",
                "click " + Row(RequestList, 0), "wait 1", "click " + RequestList + "/requestDetail/btnYes", "wait 2");
            var rider = Run("rider@example.com", "password1",
                "click TemplateScreen/btnFriend", "wait 1", "click " + FriendList + "/btnRequestReceived", "wait 1",
                "click " + Row(RequestList, 0), "wait 1", "show " + RequestList + "/requestDetail", "click " + RequestList + "/requestDetail/btnNo", "wait 2",
                "show " + FriendList, "click " + FriendList + "/btnRequestReceived", "wait 1", "show " + RequestList,
                "click " + Row(RequestList, 0), "wait 1", "show " + RequestList + "/requestDetail");

            await server.Login();
            var sent = (await Api.User.GetFriendRequest()).Single(request => request.receivedId == 2);
            var received = (await Api.User.GetFriendInvite()).Single(invite => invite.userId == 3);
            var friends = await Api.User.GetFriendInfo();
            var shows = Shows(rider);

            Assert.Equal(1, sent.status);
            Assert.Equal(2, received.status);
            Assert.Equal(new[] { 2 }, friends.Select(friend => friend.userId).ToArray());
            // Before: じろう's request waits, with Yes and No. After the denial: no request waits, the row is
            // checked, and the detail offers neither.
            Assert.Contains("btnYes  [button]", shows[0]);
            Assert.Contains("btnNo  [button]", shows[0]);
            Assert.DoesNotContain("requestBadge", shows[1]);
            Assert.Contains("nickname  \"はなこ\"", shows[1]);
            Assert.Contains("Checker", shows[2]);
            Assert.DoesNotContain("btnYes", shows[3]);
            Assert.DoesNotContain("btnNo", shows[3]);
        }

        /// <summary>
        /// As ServerFixture, on a copy of the seed that the test changes first.
        /// </summary>
        sealed class SeededServer : IDisposable
        {
            readonly IRequestConfig previous = Api.Config;
            readonly StandInServer server;

            public SeededServer(Action<JsonNode> change)
            {
                if (!SpinWait.SpinUntil(() => !Engine.IsRunning, 10000)) throw new InvalidOperationException("a player is still running");
                var seed = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.json")));
                change(seed);
                var file = Path.Combine(Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "program-tests")).FullName, Guid.NewGuid().ToString("N") + ".json");
                File.WriteAllText(file, seed.ToJsonString());
                server = StandInServer.Start(new[] { "--urls", "http://127.0.0.1:0", "--seed", file }, _ => { });
                Api.Config = new ApiConfig { Domain = server.Url };
                RuntimeData.user = null;
            }

            public void Dispose()
            {
                Api.Config = previous;
                RuntimeData.user = null;
                server.Dispose();
            }
        }
    }
}
