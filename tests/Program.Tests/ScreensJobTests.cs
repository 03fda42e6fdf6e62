/*
 * Runs the profile, garage, store, subscription, mission and ranking flows end to end, each as a
 * command script started from the title and walked to the home scene, against an in-process server
 * fixture. Each test reads the printed output, mostly through Shown, then logs in again and checks
 * what the server stored in RuntimeData. The QR test alone runs on PlayerLoop and decodes the
 * profile screen's QR code pixels. Every script test calls Player.FreshData first, so each run
 * starts from an empty data folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Networking;
using UnityEngine;
using Xunit;
using static Program.Tests.TopSceneJobTests;
using static Program.Tests.HomeJobTests;

namespace Program.Tests
{
    /// <summary>
    /// J8 to J12 from the start, logged in through the title screen and on through the top scene into the home
    /// scene, against the server's fixture: the profile, the garage, the store and the subscription, the missions
    /// and the ranking.
    /// </summary>
    public class ScreensJobTests
    {
        /// <summary>
        /// The OK button of the one-button popup, which sits under the popup manager's container.
        /// </summary>
        const string Ok = "click PopupManager/container/PopupOnlyOK(Clone)/buttonYes";
        /// <summary>
        /// The yes button of a yes/no popup, addressed from the top level.
        /// </summary>
        const string Yes = "click PopupYesNo(Clone)/buttonYes";
        const string Popup = "show PopupManager/container";

        /// <summary>The text a show command printed, up to the next command.</summary>
        internal static string Shown(string output, string path, int nth = 0) =>
            output.Split("> show " + path + "\n").Skip(1 + nth).First().Split("\n> ")[0];

        [Fact]
        public void J8_TheProfileSavesItsEditsUploadsAnAvatarAndShowsTheQrOfTheId()
        {
            using var server = new ServerFixture();
            // FreshData returns the new data folder, so the avatar picture is written where the
            // run can reach it.
            var data = Player.FreshData();
            var picture = Path.Combine(data, "avatar.png");
            File.WriteAllBytes(picture, new Texture2DBytes().Png);
            const string P = "Canvas/ProfileScreen/";
            // The script refuses a long introduction, saves nickname, introduction and birth date,
            // uploads the picture through the file browser, and opens the QR panel; the profile
            // screen is shown twice to compare before and after.
            var output = Player.Run(Steps(Home(), "click BottomHomeManager/btnPlayer", "wait 1", "show Canvas/PlayerDetailScreen",
                "click Canvas/PlayerDetailScreen/btnProfile", "wait 1",
                // An introduction over 30 characters is refused.
                "type " + P + "PR " + new string('あ', 31), "click " + P + "applyChange", "wait 0.5", Popup, Ok, "wait 0.5",
                // A negative weight is cleared; the save keeps the weight held.
                "type " + P + "weightIF -5",
                "type " + P + "Nickname タロウ", "type " + P + "PR 坂道が好きです", "select " + P + "dpYear 52", "select " + P + "dpMonth 5",
                "select " + P + "dpDay 20", "click " + P + "applyChange", "wait 2",
                "click Canvas/PlayerDetailScreen/btnProfile", "wait 1", "click " + P + "openPicker", "wait 0.5", "click " + P + "selectAvatarPanel/pickerImage",
                "wait 0.5", "type SimpleFileBrowser/Path " + picture, "click SimpleFileBrowser/Select", "wait 1", "click " + P + "selectAvatarPanel/btnOK",
                "click " + P + "applyChange", "wait 2",
                "click Canvas/PlayerDetailScreen/btnProfile", "wait 1", "click " + P + "imgQRCode", "wait 0.5", "show " + P + "qrCodePanel",
                "show Canvas/PlayerDetailScreen"));

            Assert.Contains("message  \"自己紹介は30桁以内に入力して下さい。\"", output);
            Assert.Contains("HistorySlot(Clone)", Shown(output, "Canvas/PlayerDetailScreen"));
            Assert.Contains("txtQrCodePanel  \"ID : 1\"", output);
            // The server's log records the upload under user 1 with the file name it was saved as.
            Assert.Contains(server.Log, line => line.Contains("user 1 uploaded") && line.Contains("Test1.jpg"));
            Assert.Contains("txtNickname  \"タロウ\"", Shown(output, "Canvas/PlayerDetailScreen", 1));
            Assert.DoesNotContain("[Exception]", SocialJobTests.BeforeQuit(output));

            // A new login reloads the user's data from the server, so the following checks read
            // what was saved, not what the screen held.
            server.Login().GetAwaiter().GetResult();
            var info = RuntimeData.user.info;
            Assert.Equal("タロウ", info.nickname);
            Assert.Equal("坂道が好きです", info.introduction);
            Assert.StartsWith("1991-05-20", info.birthDay);
            // The -5 typed earlier was cleared, so the weight that was held before, 65.5, is what
            // the server has.
            Assert.Equal(65.5f, info.weight);
            Assert.Contains("/uploads/", info.iconUrl);
        }

        [Fact]
        public void J8_TheQrOfTheProfileReadsAsTheUserId()
        {
            var text = PlayerLoop.Run<string>(done =>
            {
                // The holder is inactive, so adding ProfileScreen does not run its Awake; only
                // Encode is called.
                var holder = new GameObject("Profile");
                holder.SetActive(false);
                // Encode returns 650 by 650 pixels for the text id=1.
                var pixels = holder.AddComponent<ProfileScreen>().Encode("id=1", 650, 650);
                // A texture's rows run bottom first; the reader reads top first.
                var rgba = new byte[650 * 650 * 4];
                for (var y = 0; y < 650; y++)
                    for (var x = 0; x < 650; x++)
                    {
                        var p = pixels[(649 - y) * 650 + x];
                        var i = (y * 650 + x) * 4;
                        rgba[i] = p.r; rgba[i + 1] = p.g; rgba[i + 2] = p.b; rgba[i + 3] = p.a;
                    }
                var source = new ZXing.RGBLuminanceSource(rgba, 650, 650, ZXing.RGBLuminanceSource.BitmapFormat.RGBA32);
                // Decode returns null when it finds no code, and the ?. then passes null to the
                // assertion.
                done.SetResult(new ZXing.BarcodeReaderGeneric().Decode(source)?.Text);
            });
            Assert.Equal("id=1", text);
        }

        [Fact]
        public void J9_TheGarageEquipsABicycleWithAFrameColourAndShowsTheNewBadge()
        {
            using var server = new ServerFixture();
            Player.FreshData();
            const string G = "Canvas/GarageScreen/";
            const string S = "Canvas/StoreScreen/";
            // Buys the bicycle at Item[2] in the store, checks the garage's new badge, sets the
            // frame colour to 120, equips Item[1] and then views the item tab.
            var output = Player.Run(Steps(Home(),
                // A bicycle bought in the store is new in the garage.
                "click BottomHomeManager/btnStore", "wait 2", "click " + S + "m_main/m_framButton", "wait 1",
                "click " + S + "m_frame/m_frameBicycleScroll/content/Item[2]/btnBuy", "wait 2",
                "click BottomHomeManager/btnGarage", "wait 2", "show " + G + "m_main",
                "click " + G + "m_main/m_framButton", "wait 1", "show " + G + "m_frame",
                "select " + G + "m_frame/frameColor 120", "click " + G + "m_frame/m_frameBicycleScroll/content/Item[1]/btnClick", "wait 2",
                "show " + G + "m_frame", "click " + G + "m_frame/m_framButtonBack", "wait 1", "show " + G + "m_main",
                "click " + G + "m_main/m_itemButton", "wait 1", "show " + G + "m_item"));

            Assert.Contains("NewBadge", Shown(output, G + "m_main"));
            Assert.Contains("エアロロード", Shown(output, G + "m_frame"));
            // The selected 120 is logged as a frame colour of 0.33, the value the server is later
            // expected to store.
            Assert.Contains("Frame colour: 0.33", output);
            Assert.Contains("Change Bicycle Successfully", output);
            // The second show of the garage's main panel no longer has the badge, once the frame
            // tab has been opened.
            Assert.DoesNotContain("NewBadge", Shown(output, G + "m_main", 1));
            Assert.Contains("m_txtAmount  \"x2\"", Shown(output, G + "m_item"));
            Assert.DoesNotContain("[Exception]", SocialJobTests.BeforeQuit(output));

            server.Login().GetAwaiter().GetResult();
            // The equipped bicycle is id 2, while the bought one, id 3, is in the owned list.
            Assert.Equal(2, RuntimeData.user.info.garage.useBicycleId);
            Assert.StartsWith("0.33", RuntimeData.user.info.garage.bicycleFrameColor);
            Assert.Contains(3, RuntimeData.user.info.garage.bicycleId);
        }

        [Fact]
        public void J10_TheStoreSellsForPointsRefusesWhatTheBalanceDoesNotCoverAndTheMoneyPagesAreUnpaid()
        {
            using var server = new ServerFixture();
            Player.FreshData();
            const string S = "Canvas/StoreScreen/";
            const string O = "Canvas/OptionScreen/";
            // Buys a helmet and an item for points with confirmations, opens a point pack's
            // payment page and closes it unpaid, then tries a wrong gift code and a cancel without
            // a subscription.
            var output = Player.Run(Steps(Home(),
                "click BottomHomeManager/btnStore", "wait 2", "show " + S + "m_main",
                // A helmet with the buy button of the panel, after a confirmation.
                "click " + S + "m_main/m_helmetButton", "wait 1", "click " + S + "m_helmet/m_helmetStoreScroll/content/Item[1]/btnClick",
                "click " + S + "m_helmet/m_buyHelmetButton", "wait 0.5", Yes, "wait 2", "show " + S + "m_helmet",
                "click " + S + "m_helmet/btnBack", "wait 1",
                // An item, then a point pack: the payment page takes no payment.
                "click " + S + "m_main/m_itemButton", "wait 1", "click " + S + "m_item/m_specialItemStoreScroll/content/Item/btnClick",
                "click " + S + "m_item/m_buyItemButton", "wait 0.5", Yes, "wait 2", "show " + S + "m_item",
                "click " + S + "m_item/btnBack", "wait 1", "click " + S + "m_main/m_pointStoreButton", "wait 1",
                "click " + S + "m_point/m_pointItemStoreScroll/content/Item[1]/btnClick", "click " + S + "m_point/m_buyPointButton", "wait 0.5", Yes,
                "wait 2", "show " + S + "Payment", "click " + S + "Payment/btnClosePaymentWebView", "wait 1",
                // The subscription in the options: a wrong gift code, and a cancel without a subscription.
                "click TemplateScreen/btnOption", "wait 1", "type " + O + "giftCodeInputField FREE-2026",
                "click " + O + "btnConfirmGiftCode", "wait 1", Popup, Ok, "wait 0.5", "click " + O + "btnCancelSubsciption", "wait 0.5", Yes, "wait 2", Popup));

            // Points go from 3,000 to 2,600 after the helmet; the item then costs 100 more, so the
            // server ends with 2,500.
            Assert.Contains("ポイント: 3,000", Shown(output, S + "m_main"));
            Assert.Contains("Buy Helmet Successfully", output);
            Assert.Contains("ポイント: 2,600", Shown(output, S + "m_helmet"));
            Assert.Contains("Buy special item successfully", output);
            Assert.Contains("m_txtAmount  \"x3\"", Shown(output, S + "m_item"));
            Assert.Contains("Title  \"お支払い\"", Shown(output, S + "Payment"));
            Assert.Contains("入力されたコードが正しくありません。", output);
            Assert.Contains("有効なサブスクリプションがありません。", output);
            Assert.Contains("Subscription check: member False, premium False", output);
            Assert.DoesNotContain("[Exception]", SocialJobTests.BeforeQuit(output));

            server.Login().GetAwaiter().GetResult();
            Assert.Equal(3000 - 400 - 100, RuntimeData.user.info.point);
            Assert.False(RuntimeData.isPremium);
        }

        [Fact]
        public void J10_TooFewPointsBuyNothing()
        {
            using var server = new ServerFixture();
            Player.FreshData();
            const string S = "Canvas/StoreScreen/";
            // jiro has no points, so neither the list's buy button nor the panel's buy button can
            // be used.
            var output = Player.Run(Steps(Home("jiro@example.com", "password3"),
                "click BottomHomeManager/btnStore", "wait 2", "click " + S + "m_main/m_framButton", "wait 1", "show " + S + "m_frame",
                "click " + S + "m_frame/m_frameBicycleScroll/content/Item[2]/btnBuy", "wait 1",
                "click " + S + "m_frame/m_frameBicycleScroll/content/Item[2]/btnClick", "show " + S + "m_frame/m_buyBicycleButton"));

            Assert.Contains("ポイント: 0", Shown(output, S + "m_frame"));
            Assert.Contains("click: btnBuy is not interactable", output);
            Assert.Contains("m_buyBicycleButton  [button, off]", output);
            Assert.DoesNotContain("Buy Bicycle Successfully", output);
        }

        [Fact]
        public void J10_ThePremiumGateAsksForASubscriptionThatCountsOnlyOnceTheServerHasTheMember()
        {
            using var server = new ServerFixture();
            Player.FreshData();
            const string Locked = "click Canvas/MapTrainingScreen/Canvas/scroll/content/CourseItem[1]/btnClick";
            // A course of the subscription: the gate offers it, the payment page takes no payment.
            var unpaid = Player.Run(Steps(Home(), "click Canvas/HomeScreen/btnTraining", "wait 3", Locked, "wait 1", Popup,
                "click PopupManager/container/PopupYesNo(Clone)/buttonYes", "wait 2", "show IAPManager", "click IAPManager/Payment/btnClose",
                "wait 2", Popup));

            // The test's own call: the billing side records the payment. The gate then lets the course open, and
            // the subscription can be cancelled in the options.
            server.Server.SetMember("rider@example.com", true);
            Player.FreshData();
            // The second run starts from a fresh data folder again, so only the server's member
            // flag differs from the unpaid run.
            var member = Player.Run(Steps(Home(), "click Canvas/HomeScreen/btnTraining", "wait 3", Locked, "wait 1", Popup,
                "click TemplateScreen/btnOption", "wait 1", "show Canvas/OptionScreen/btnGiftCode", "click Canvas/OptionScreen/btnCancelSubsciption",
                "wait 0.5", Yes, "wait 2", Popup));

            Assert.Contains("サブスクリプション購入により、全てのコースのライドが可能となります。購入しますか？", Shown(unpaid, "PopupManager/container"));
            Assert.Contains("Title  \"お支払い\"", Shown(unpaid, "IAPManager"));
            Assert.Contains("Subscription check: member False, premium False", unpaid);
            Assert.Contains("message  \"お支払いを確認できませんでした。\"", Shown(unpaid, "PopupManager/container", 1));
            // Once the server has the member, opening the locked course raises no subscription
            // popup.
            Assert.DoesNotContain("サブスクリプション購入により", Shown(member, "PopupManager/container"));
            Assert.Contains("btnGiftCode  [button, off]", member);
            Assert.Contains("サブスクリプションを解約しました。", Shown(member, "PopupManager/container", 1));
            // After the cancel, the subscription check reports no member again.
            Assert.Contains("Subscription check: member False, premium False", member);
        }

        [Fact]
        public void J11_TheMissionTabsClaimOneRewardThenAll()
        {
            using var server = new ServerFixture();
            Player.FreshData();
            const string M = "Canvas/MissionScreen/";
            // The mission screen opens from the home's mission ad, its missions loaded with the home.
            var output = Player.Run(Steps(Home(), "click Canvas/HomeScreen/EventPanel/btnNext", "wait 2",
                "click Canvas/HomeScreen/EventPanel/currentAds", "wait 1", "show " + M,
                "toggle " + M + "Tabs/dailyMissionToggle on", "wait 0.5", "show " + M + "scrollDailyMission",
                "click " + M + "scrollDailyMission/content/Item/btnClaimPrize", "wait 2", "show " + M + "claimNotify", "show TemplateScreen",
                "toggle " + M + "Tabs/limitMissionToggle on", "click " + M + "btnClaimAllReward", "wait 2", "show " + M, "show TemplateScreen"));

            var first = Shown(output, M);
            Assert.Contains("ミッション数 1/1", first);
            Assert.Contains("イベントに参加しよう", first);
            Assert.Contains("今日5km走ろう", Shown(output, M + "scrollDailyMission"));
            Assert.Contains("今日30分走ろう", Shown(output, M + "scrollDailyMission"));
            Assert.Contains("50 獲得!", output);
            // One claim adds 50 to the 3,000 points, and claim all then adds 100 more, giving
            // 3,150 on the server.
            Assert.Contains("\"3,050\"", Shown(output, "TemplateScreen"));
            Assert.Contains("\"3,150\"", Shown(output, "TemplateScreen", 1));
            // After claim all, the claim-all button is off on the second show.
            Assert.Contains("btnClaimAllReward  [button, off]", Shown(output, M, 1));
            Assert.DoesNotContain("[Exception]", SocialJobTests.BeforeQuit(output));

            server.Login().GetAwaiter().GetResult();
            Assert.Equal(3150, RuntimeData.user.info.point);
        }

        [Fact]
        public void J12_TheRankingShowsTheBoardWithTheUsersOwnPlaceAndARidersCard()
        {
            using var server = new ServerFixture();
            Player.FreshData();
            const string R = "Canvas/RankingScreen/";
            // hanako's own place is shown, then the first rider's card opens from the list and
            // both panels are closed again.
            var output = Player.Run(Steps(Home("hanako@example.com", "password2"), "click BottomHomeManager/btnPlayer", "wait 1",
                "click Canvas/PlayerDetailScreen/btnRanking", "wait 2", "show " + R + "mainPanel/MyRank",
                "show " + R + "mainPanel/_scroll/content/Item", "click " + R + "mainPanel/_scroll/content/Item[0]", "wait 2", "show " + R + "PlayerInfo",
                "click " + R + "PlayerInfo/btnBack", "wait 0.5", "click " + R + "mainPanel/btnBack", "wait 0.5", "show Canvas"));

            // Places 1 to 3 show their medal instead of the number.
            var mine = Shown(output, R + "mainPanel/MyRank");
            Assert.Contains("imgRankIndex  [image: rank_index", mine);
            Assert.Contains("txtNickname  \"はなこ\"", mine);
            Assert.Contains("txtScore  \"800\"", mine);
            Assert.Contains("txtNickname  \"たろう\"", Shown(output, R + "mainPanel/_scroll/content/Item"));
            Assert.Contains("txtIntroduction  \"よろしくお願いします\"", Shown(output, R + "PlayerInfo"));
            Assert.Contains("txtTotalTime  \"01:41:30\"", Shown(output, R + "PlayerInfo"));
            // After both back buttons, the ranking screen is gone from the canvas.
            Assert.DoesNotContain("\n  RankingScreen", Shown(output, "Canvas"));
            Assert.DoesNotContain("[Exception]", SocialJobTests.BeforeQuit(output));

            // The ranking points the rank icons stand for.
            server.Login().GetAwaiter().GetResult();
            var points = Api.Rank.GetRankingPointList().GetAwaiter().GetResult();
            // The ranking point thresholds the server returns, in order.
            Assert.Equal(new[] { 0, 500, 1000, 2000 }, points.Select(p => p.point));
        }

        /// <summary>A small PNG picture, as a gallery would hand one over.</summary>
        sealed class Texture2DBytes
        {
            /// <summary>
            /// Decodes the embedded base64 again on every read, so each caller gets its own array.
            /// </summary>
            public byte[] Png => Convert.FromBase64String(
                "iVBORw0KGgoAAAANSUhEUgAAAAIAAAACCAYAAABytg0kAAAAFklEQVR4nGP8z8DwnwEJMDGgAUYGBgBWfgME8q0AaQAAAABJRU5ErkJggg==");
        }
    }
}
