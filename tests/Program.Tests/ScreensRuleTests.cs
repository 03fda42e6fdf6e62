/*
 * Checks store, mission, ranking and subscription rules against a fresh ServerFixture in each
 * test, so every test starts from the seeded balances and missions. The UI tests build a minimal
 * scene inside UiScene.Run: a Zenject SceneContext, camera and events, an image downloader, and a
 * MasterLoaded object that keeps the screen inactive until master data and character assets have
 * loaded. They then run a command script and pick values out of the printed tree with substrings
 * and regexes. The mission test calls Api directly and reads balances from RuntimeData.user after
 * a GetUserInfo refresh.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Text.RegularExpressions;
using Networking;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// The rules the store, mission and ranking jobs rest on, through the program's own screens (built as the home
    /// scene builds them, on a test scene) and its requests, against the server's fixture: a price against the
    /// balance, the owned-item marks, the claim rules and the rank order.
    /// </summary>
    /// <summary>Loads the master data and the character assets as the title screen does, then shows the screen.</summary>
    public class MasterLoaded : MonoBehaviour
    {
        /// <summary>
        /// Filled in by Zenject injection, which depends on the SceneContext that each scene
        /// builder creates first.
        /// </summary>
        [Zenject.Inject] readonly ConfigDataManager config;
        public GameObject Screen;

        /// <summary>
        /// The screen is activated only after both loads finish, so its own setup already sees the
        /// loaded data.
        /// </summary>
        async void Start()
        {
            await config.Load();
            AssetModels.Instance.LoadAsset(config.masterCharacterContainer.DataList, config.masterUserIconContainer.DataList);
            Screen.SetActive(true);
        }
    }

    public class ScreensRuleTests
    {
        /// <summary>The store screen open, with the rider model it previews on.</summary>
        static void StoreScene()
        {
            Scenes.Build.Object<Zenject.SceneContext>("SceneContext");
            Scenes.Build.CameraAndEvents();
            Scenes.Build.Object<DownloadImageManager>("DownloadImageManager");
            var showroom = Scenes.Build.Object("Showroom");
            // The store previews items on this blank rider model, placed under the Showroom
            // object.
            UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Character/Prefabs/Blank player"), showroom.transform);
            // Screen is assigned in the same call that creates the loader, so it is set before the
            // loader's Start can run.
            Scenes.Build.Object<MasterLoaded>("Loader").Screen = Scenes.Screens.Store(Scenes.Build.Canvas());
        }

        const string Helmets = "Canvas/StoreScreen/m_helmet/m_helmetStoreScroll/content/";

        [Fact]
        public void APriceAboveTheBalanceCannotBeBoughtAndWhatIsOwnedIsMarkedBought()
        {
            using var server = new ServerFixture();
            Player.FreshData();
            // はなこ has 100 points and owns the basic helmet (free); the aero helmet costs 400, the carbon one 900.
            server.Login("hanako@example.com", "password2").GetAwaiter().GetResult();
            var output = UiScene.Run(StoreScene, "wait 2", "click Canvas/StoreScreen/m_main/m_helmetButton", "wait 1",
                "show Canvas/StoreScreen/m_helmet", "click " + Helmets + "Item[1]/btnBuy", "wait 1");
            // Only output from the helmet screen's show onwards is searched, so earlier output
            // cannot match.
            var shown = output.Substring(output.IndexOf("> show Canvas/StoreScreen/m_helmet"));
            // The text up to scrollRect is split at each indented Item line; Skip(1) drops the
            // screen's header, leaving rows[0] basic, rows[1] aero and rows[2] carbon.
            var rows = Regex.Split(shown.Substring(0, shown.IndexOf("scrollRect")), @"\n      Item").Skip(1).ToArray();

            Assert.Contains("ポイント: 100", shown);
            Assert.Contains("ベーシックヘルメット", rows[0]);
            Assert.Contains("bought", rows[0]);
            Assert.Contains("used", rows[0]);
            Assert.DoesNotContain("btnBuy", rows[0]);
            Assert.Contains("エアロヘルメット", rows[1]);
            // 400 is more than the balance of 100, so the buy button is printed as off; row 2, at
            // 900, is off as well.
            Assert.Contains("btnBuy  [button, off]", rows[1]);
            Assert.Contains("btnBuy  [button, off]", rows[2]);
            Assert.DoesNotContain("bought", rows[1]);
            // Clicking a disabled button is refused by the script runner rather than triggering a
            // purchase.
            Assert.Contains("click: btnBuy is not interactable", output);

            // The server holds the same rule: the purchase is refused and the balance stays.
            var (bought, message) = Api.Customize.BuyHelmet(new PutBuyHelmetRequest.PutObject { Id = 2 }).GetAwaiter().GetResult();
            // Sending the purchase request directly, without the disabled button, is refused too.
            Assert.False(bought);
            Assert.Contains("ポイントが不足しています", message);
            // The balance is fetched again from the server, so the check below sees the server's
            // value and not a cached one.
            Api.User.GetUserInfo().GetAwaiter().GetResult();
            Assert.Equal(100, RuntimeData.user.info.point);
        }

        [Fact]
        public async Task AMissionRewardIsClaimedOnceAndOnlyWhenTheMissionIsCompleted()
        {
            using var server = new ServerFixture();
            await server.Login();
            var missions = await Api.Mission.GetPlayerMission();
            // Any daily mission marked completed, plus any mission not yet completed, taken from
            // the seeded list.
            var completed = missions.First(m => m.status == MissionStatus.COMPLETED && m.scope == "DAY");
            var uncompleted = missions.First(m => m.status == MissionStatus.UNCOMPLETED);
            var points = RuntimeData.user.info.point;

            Assert.False((await Api.Mission.PostClaimMissionReward(uncompleted.missionPlayerId)).Item1);
            Assert.True((await Api.Mission.PostClaimMissionReward(completed.missionPlayerId)).Item1);
            // A second claim of the same mission is refused, so the reward is paid only once.
            Assert.False((await Api.Mission.PostClaimMissionReward(completed.missionPlayerId)).Item1);
            await Api.User.GetUserInfo();
            // The balance rises by exactly one reward, even though three claims were sent.
            Assert.Equal(points + completed.reward, RuntimeData.user.info.point);

            // Claim-all takes every completed one that is left; then nothing is left to claim.
            Assert.True((await Api.Mission.PostClaimAllMissionReward()).Item1);
            // After claim-all has taken every completed mission, a second claim-all has nothing
            // left and reports failure.
            Assert.False((await Api.Mission.PostClaimAllMissionReward()).Item1);
            Assert.DoesNotContain(await Api.Mission.GetPlayerMission(), m => m.status == MissionStatus.COMPLETED);
        }

        [Fact]
        public void TheLeaderboardRanksByScoreAndShowsTheUsersOwnPlace()
        {
            using var server = new ServerFixture();
            Player.FreshData();
            server.Login("hanako@example.com", "password2").GetAwaiter().GetResult();
            var output = UiScene.Run(() =>
            {
                Scenes.Build.Object<Zenject.SceneContext>("SceneContext");
                Scenes.Build.CameraAndEvents();
                Scenes.Build.Object<DownloadImageManager>("DownloadImageManager");
                // The ranking screen's callback is a no-op, because this test never leaves the
                // screen.
                Scenes.Build.Object<MasterLoaded>("Loader").Screen = Scenes.Screens.Ranking(Scenes.Build.Canvas(), () => { });
            }, "wait 2", "show Canvas/RankingScreen/mainPanel");

            // Scores 1200, 800 and 300: たろう, はなこ, じろう with the medals of places 1 to 3, then blank places up to 50.
            var names = Regex.Matches(output, "txtNickname  \"(.*?)\"").Select(m => m.Groups[1].Value).ToArray();
            // "-" marks the first blank place after the three seeded scores.
            Assert.Equal(new[] { "たろう", "はなこ", "じろう", "-" }, names.Take(4));
            Assert.Equal(new[] { "rank_index_1", "rank_index_2", "rank_index_3" }, Regex.Matches(output, @"imgRankIndex  \[image: (\w+)\]").Select(m => m.Groups[1].Value).Take(3));
            // Scores are printed with a thousands separator: 1200 becomes "1,200".
            Assert.Equal(new[] { "1,200", "800", "300", "-" }, Regex.Matches(output, "txtScore  \"(.*?)\"").Select(m => m.Groups[1].Value).Take(4));
            // Every one of the 50 places gets a row, including the blank ones.
            Assert.Equal(50, Regex.Matches(output, @"\n      Item").Count);
            // The MyRank block comes after the list at two-space indent and repeats the user's own
            // place, here second.
            var mine = output.Substring(output.IndexOf("\n  MyRank"));
            Assert.Contains("imgRankIndex  [image: rank_index_2]", mine);
            Assert.Contains("txtNickname  \"はなこ\"", mine);
        }

        [Fact]
        public void ASubscriptionIsPremiumOnlyOnceTheServersCheckSaysTheUserIsAMember()
        {
            using var server = new ServerFixture();
            Player.FreshData();
            server.Login().GetAwaiter().GetResult();
            Api.Store.GetSubscriptionPlanList().GetAwaiter().GetResult();
            // Counts calls to the purchase callback across both runs; the test expects exactly
            // one.
            var subscribed = 0;
            Func<bool> premium = () => RuntimeData.isPremium;
            var seen = new System.Collections.Generic.List<bool>();
            var output = UiScene.Run(() =>
            {
                // The popup flag is static, so it is reset here so that popup state left by an
                // earlier run cannot block this run's popup.
                UIPopupManager._isShowPopup = false;
                Scenes.Build.Object<UIPopupManager>("PopupManager");
                Scenes.Screens.Subscription();
                Scenes.Build.Object<Probe>("Probe").Begin = _ =>
                    IAPManager.Instance.BuySubscription(RuntimeData.subscriptionPlans[0], id => subscribed++);
            }, "wait 2", "show IAPManager", "click IAPManager/Payment/btnClose", "wait 2", "show PopupManager",
                "click PopupManager/container/PopupOnlyOK(Clone)/buttonYes", "wait 0.5");
            // Read after the first run, while the user is not yet a member, so the value is false.
            seen.Add(premium());

            // The billing side takes the payment only on the test's own call; the page then closes on a paid member.
            server.Server.SetMember("rider@example.com", true);
            var paid = UiScene.Run(() =>
            {
                UIPopupManager._isShowPopup = false;
                Scenes.Build.Object<UIPopupManager>("PopupManager");
                Scenes.Screens.Subscription();
                Scenes.Build.Object<Probe>("Probe").Begin = _ =>
                    IAPManager.Instance.BuySubscription(RuntimeData.subscriptionPlans[0], id => subscribed++);
            }, "wait 2", "click IAPManager/Payment/btnClose", "wait 2", "show PopupManager");
            // Read after the second run, whose check found the membership, so the value is true.
            seen.Add(premium());

            Assert.Contains("Title  \"お支払い\"", output);
            Assert.Contains("お支払いを確認できませんでした。", output);
            Assert.Contains("Subscription check: member False, premium False", output);
            Assert.Contains("サブスクリプションの購入が完了しました。", paid);
            Assert.Contains("Subscription check: member True, premium True", paid);
            Assert.Equal(new[] { false, true }, seen);
            // The callback fires only in the paid run; the first run's failed check never calls
            // it.
            Assert.Equal(1, subscribed);
        }
    }
}
