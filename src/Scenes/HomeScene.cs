/*
 * Assembles the home scene's objects in code and wires them together by named references. Build
 * makes the scene context, camera and canvas, creates every screen under that canvas, then hands
 * each one to ScreenManager and finally builds the bottom bar that switches among them. Order
 * matters: a screen must exist before any button closure, Refs.Set call or Join that refers to it.
 * Because Refs.Set returns the value it stores, one call can both register an object and keep it
 * for a later step. Screens built in other files are connected to these through the DeviceScreen,
 * CourseScreens and SocialScreens Join calls.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes
{
    /// <summary>
    /// HomeScene: ScreenManager and the screens it switches, the header (TemplateScreen), the bottom bar
    /// (BottomHomeManager), and on the home screen the event banner, the event calendar and the daily
    /// mission progress. Each screen is a root under the canvas with a CanvasGroup for the fades.
    /// The screens of later jobs whose classes don't build yet are plain objects that still open:
    /// profile, garage, ranking and free ride. The connect-device screen is joined by Scenes.DeviceScreen;
    /// the training, share-ride, event and race screens by Scenes.CourseScreens; the mail, friend, request
    /// and player-search screens by Scenes.SocialScreens.
    /// </summary>
    public static class HomeScene
    {
        public static void Build()
        {
            // The scene context is created first, before any other object in the scene.
            Scenes.Build.Object<Zenject.SceneContext>("SceneContext");
            Scenes.Build.CameraAndEvents();
            Scenes.Build.Object<DownloadImageManager>("DownloadImageManager");
            // The options' gift code and subscription go through IAPManager.
            Screens.Subscription();
            // Every screen, image and backdrop below is parented to this one canvas, so they share
            // its sorting and scaling.
            var canvas = Scenes.Build.Canvas();

            // The rider model's render and the garage's backdrop, shown behind some screens.
            var playerRender = Scenes.Build.Object<RawImage>("PlayerRender", canvas, false).gameObject;
            // These three images are given both to ScreenManager and to BottomHomeManager further
            // down, so both hold the same objects; index 0 to 2 maps to image1 to image3.
            var images = new[] { Scenes.Build.Object("Image1", canvas, false), Scenes.Build.Object("Image2", canvas, false), Scenes.Build.Object("Image3", canvas, false) };
            var blur = Refs.Screen("Blur", canvas);

            var screenManager = Scenes.Build.Object<ScreenManager>("ScreenManager");
            // The free ride, race and event maps are built before the home screen because its mode
            // buttons capture them in closures that activate them.
            var freeRide = Refs.Screen("MapFreeRideScreen", canvas);
            var race = Refs.Screen("MapRaceScreen", canvas);
            var eventMap = Refs.Screen("MapEventScreen", canvas);
            var home = HomeScreen(canvas, screenManager, freeRide, race, eventMap);
            // The player detail screen is built early because the profile screen below takes the
            // PlayerInformationController that PlayerDetail adds to it.
            var playerDetail = PlayerDetail(canvas);
            var mail = Mail(canvas, screenManager);
            var friend = Friend(canvas);
            var requestFriend = RequestFriend(canvas);
            var checkData = Refs.Screen<DetailDataController>("CheckDataScreen", canvas).gameObject;
            var option = Option(canvas, screenManager);
            var license = Refs.Screen<LicenseControl>("LicenseScreen", canvas).gameObject;
            // The password change is the title part's.
            var changePassword = TitleScene.ChangePassword(canvas).gameObject;
            var mission = Screens.Mission(canvas);
            var store = Screens.Store(canvas);
            var template = Template(canvas, screenManager);

            // Each string names the ScreenManager field that receives the object, so a renamed
            // field must be renamed here too.
            Refs.Set(screenManager, "templateScreen", template);
            Refs.Set(screenManager, "homeScreen", home);
            Refs.Set(screenManager, "playerDetailScreen", playerDetail);
            Refs.Set(screenManager, "profileScreen", Screens.Profile(canvas, playerDetail.GetComponent<PlayerInformationController>()));
            Refs.Set(screenManager, "mailScreen", mail);
            Refs.Set(screenManager, "friendScreen", friend);
            Refs.Set(screenManager, "requestFriendScreen", requestFriend);
            // Refs.Set hands back the screen it stored, which lets the same object be passed on to
            // SocialScreens.Join.
            var searchPlayer = Refs.Set(screenManager, "searchPlayerScreen", Refs.Screen("SearchPlayerScreen", canvas));
            SocialScreens.Join(mail, friend, requestFriend, searchPlayer);
            Refs.Set(screenManager, "checkDataScreen", checkData);
            Refs.Set(screenManager, "optionScreen", option);
            Refs.Set(screenManager, "license", license);
            Refs.Set(screenManager, "changePasswordScreen", changePassword);
            Refs.Set(screenManager, "garageScreen", Screens.Garage(canvas, screenManager));
            Refs.Set(screenManager, "missionScreen", mission);
            Refs.Set(screenManager, "storeScreen", store);
            // The ranking screen receives a callback that reopens it through ScreenManager with
            // false.
            Refs.Set(screenManager, "rankingScreen", Screens.Ranking(canvas, () => screenManager.OpenRankingScreen(false)));
            Refs.Set(screenManager, "connectDeviceScreen", Refs.Screen("ConnectDeviceScreen", canvas));
            // The popup is both registered on ScreenManager and kept so DeviceScreen.Join can wire
            // it.
            var devicePopup = Refs.Set(screenManager, "connectDevicePopup", Refs.Screen("ConnectDevicePopup", canvas));
            DeviceScreen.Join(devicePopup);
            Refs.Set(screenManager, "freerideScreen", freeRide);
            var shareRide = Refs.Set(screenManager, "sharerideScreen", Refs.Screen("MapShareRideScreen", canvas));
            Refs.Set(screenManager, "raceScreen", race);
            Refs.Set(screenManager, "eventScreen", eventMap);
            var training = Refs.Set(screenManager, "trainingScreen", Refs.Screen("MapTrainingScreen", canvas));
            Refs.Set(screenManager, "playerRender", playerRender);
            Refs.Set(screenManager, "image1", images[0]);
            Refs.Set(screenManager, "image2", images[1]);
            Refs.Set(screenManager, "image3", images[2]);

            // The bottom bar is built last, once the home screen, blur and backdrop images it
            // refers to all exist.
            var bottom = Bottom(canvas, home, blur, playerRender, images);
            // The true flag also searches inactive children, so the banner panel created inside
            // HomeScreen is found even if it is hidden.
            Refs.Set(home.GetComponentInChildren<EventPanel>(true), "bottomHomeManager", bottom);
            // The course screens are joined only after all four of them have been registered on
            // ScreenManager.
            CourseScreens.Join(training, shareRide, eventMap, race);
        }

        static GameObject HomeScreen(Transform canvas, ScreenManager screenManager, GameObject freeRide, GameObject race, GameObject eventMap)
        {
            var screen = Refs.Screen<HomeScreen>("HomeScreen", canvas, true);
            var t = screen.transform;
            // The loading child is assigned directly to a field of HomeScreen rather than through
            // Refs.Set.
            screen.loading = Refs.Screen("loading", t, true);
            // The rider model stands in the 3D showroom, which the camera renders behind the screens.
            Refs.Set(screen, "parentModel", Scenes.Build.Object("PlayerModel", Scenes.Build.Object("Showroom").transform).transform);
            Refs.Button("btnRecords", t, "記録").onClick.AddListener(screen.GetTodayRecords);
            // The mode buttons lead to the course maps (the free ride, race and event maps are shown by the
            // button itself); free ride shows for test accounts only.
            Refs.Set(screen, "btnFreeRideMode", Refs.Button("btnFreeRideMode", t, "フリーライド", false)).onClick.AddListener(() => { screenManager.OpenMapFreeRideScreen(true); freeRide.SetActive(true); });
            // The map object is activated after ScreenManager opens the race screen; the event
            // button follows the same order.
            Refs.Set(screen, "btnRace", Refs.Button("btnRace", t, "レース")).onClick.AddListener(() => { screenManager.OpenMapRaceScreen(true); race.SetActive(true); });
            Refs.Set(screen, "btnEvent", Refs.Button("btnEvent", t, "イベント")).onClick.AddListener(() => { screenManager.OpenMapEventScreen(true); eventMap.SetActive(true); });
            // Unlike the three buttons above, training and share ride only call ScreenManager and
            // activate no map object themselves.
            Refs.Set(screen, "btnTraining", Refs.Button("btnTraining", t, "トレーニング")).onClick.AddListener(() => screenManager.OpenMapTrainningScreen(true));
            Refs.Button("btnShareRide", t, "シェアライド").onClick.AddListener(() => screenManager.OpenMapShareRideScreen(true));

            EventPanel(t);
            Calendar(t);
            // The daily mission progress object is placed under the home screen, so it appears and
            // disappears together with it.
            Scenes.Build.Object<DailyMissionProgressionController>("DailyMissionProgression", t);
            return screen.gameObject;
        }

        static void EventPanel(Transform parent)
        {
            var panel = Scenes.Build.Object<EventPanel>("EventPanel", parent);
            var t = panel.transform;
            // The next and previous buttons start inactive, like the other objects created with
            // false.
            Refs.Set(panel, "btnNext", Refs.Button("btnNext", t, ">", false));
            Refs.Set(panel, "btnPrev", Refs.Button("btnPrev", t, "<", false));
            Refs.Set(panel, "imgHolder", Scenes.Build.Object<Image>("imgHolder", t));
            Refs.Set(panel, "imgCurrent", Scenes.Build.Object<Image>("imgCurrent", t));
            // Each banner image is clickable and has a child shown while its picture loads.
            foreach (var name in new[] { "currentAds", "bufferAds" })
            {
                var ads = Scenes.Build.Object<Image>(name, t);
                // The button uses the banner's own Image as its graphic, so a click anywhere on
                // the banner registers.
                ads.gameObject.AddComponent<Button>().image = ads;
                // This Loading child sits under the banner image, so it moves and hides together
                // with it.
                Scenes.Build.Object<Image>("Loading", ads.transform);
                Refs.Set(panel, name, ads);
            }
            // The panel starts with an empty list of image boxes rather than none.
            Refs.Set(panel, "imgBoxs", new List<LoadOnlineImageToCanvas>());
        }

        static void Calendar(Transform parent)
        {
            var button = Refs.Button("btnCalendar", parent, "カレンダー");
            var panel = Refs.Screen<CalendarPanel>("CalendarPanel", parent);
            // Calendar is added to the same object as CalendarPanel, so both share its activity
            // and transform.
            var calendar = panel.gameObject.AddComponent<Calendar>();
            var t = panel.transform;
            var detail = Scenes.Build.Object<DetailCalendarController>("DetailCalendar", t, false);
            var days = Scenes.Build.Object("Days", t);
            Refs.Set(calendar, "dayContainer", days.transform);
            // The day template is an inactive button with an empty label and stays under the
            // panel, not under the Days container it fills.
            Refs.Set(calendar, "dayTemplate", Refs.Button("DayTemplate", t, "", false));
            Refs.Set(calendar, "detailCalendar", detail);
            // Closing and opening only toggle the panel's activity, so its contents persist
            // between openings.
            Refs.Button("btnClose", t, "×").onClick.AddListener(() => panel.gameObject.SetActive(false));
            button.onClick.AddListener(() => panel.gameObject.SetActive(true));
        }

        static TemplateScreen Template(Transform canvas, ScreenManager screenManager)
        {
            var template = Scenes.Build.Object<TemplateScreen>("TemplateScreen", canvas);
            var t = template.transform;
            // The header's menu opens the overlays.
            Refs.Button("btnMail", t, "メール").onClick.AddListener(() => screenManager.OpenMailboxScreen(true));
            Refs.Button("btnFriend", t, "フレンド").onClick.AddListener(() => screenManager.OpenFriendScreen(true));
            Refs.Button("btnOption", t, "設定").onClick.AddListener(() => screenManager.OpenOptionScreen(true));
            return template;
        }

        static BottomHomeManager Bottom(Transform canvas, GameObject home, GameObject blur, GameObject playerRender, GameObject[] images)
        {
            var bottom = Scenes.Build.Object<BottomHomeManager>("BottomHomeManager", canvas);
            var t = bottom.transform;
            // Each pair gives two field names on the bar; for example ("Home", "ホーム") fills
            // btnHome and itemHome, and the label ホーム is the button text.
            foreach (var (name, label) in new[] { ("Home", "ホーム"), ("Player", "プレイヤー"), ("Mission", "ミッション"), ("DeviceSetting", "デバイス"), ("Store", "ストア"), ("Garage", "ガレージ") })
            {
                var button = Refs.Button("btn" + name, t, label);
                Refs.Set(bottom, "btn" + name, button);
                Refs.Set(bottom, "item" + name, button.gameObject.AddComponent<HomeButtomItem>());
            }
            Refs.Set(bottom, "main", home);
            Refs.Set(bottom, "Blur", blur);
            // The active screen starts as the home screen, matching main.
            Refs.Set(bottom, "activeScreen", home);
            Refs.Set(bottom, "playerRender", playerRender);
            Refs.Set(bottom, "image1", images[0]);
            Refs.Set(bottom, "image2", images[1]);
            Refs.Set(bottom, "image3", images[2]);
            // Gray marks the tabs that are not chosen and white the chosen one.
            Refs.Set(bottom, "notChoose", Color.gray);
            Refs.Set(bottom, "choose", Color.white);
            // The list of images starts as an empty array rather than none.
            Refs.Set(bottom, "listImages", new RectTransform[0]);
            return bottom;
        }

        static GameObject PlayerDetail(Transform canvas)
        {
            var detail = Refs.Screen<PlayerDetailScreen>("PlayerDetailScreen", canvas);
            // The information controller is added to the detail screen's own object, which lets
            // the profile screen find it with GetComponent.
            var info = detail.gameObject.AddComponent<PlayerInformationController>();
            var t = detail.transform;
            Refs.Set(info, "playerInfo", Scenes.Build.Object<Canvas>("PlayerInfo", t));
            Refs.Set(info, "historySlot", Screens.HistorySlot(t));
            Refs.Set(info, "historyContentTransform", Scenes.Build.Object("History", t).transform);
            Refs.Button("btnProfile", t, "プロフィール").onClick.AddListener(detail.OpenProfile);
            Refs.Button("btnGarage", t, "ガレージ").onClick.AddListener(detail.OpenGarage);
            Refs.Button("btnFriendList", t, "フレンド").onClick.AddListener(detail.OpenFriend);
            // Each button calls a method of PlayerDetailScreen; closing returns to the home screen
            // through OpenHome.
            Refs.Button("btnCheckData", t, "データ確認").onClick.AddListener(detail.OpenCheckData);
            Refs.Button("btnRanking", t, "ランキング").onClick.AddListener(detail.OpenRanking);
            Refs.Button("btnClose", t, "×").onClick.AddListener(detail.OpenHome);
            return detail.gameObject;
        }

        static GameObject Mail(Transform canvas, ScreenManager screenManager)
        {
            var mail = Refs.Screen<MailScreen>("MailScreen", canvas);
            var t = mail.transform;
            // The mail list uses UIItemListMail rows built by List below.
            Refs.Set(mail, "scroll", List<UIItemListMail>("scroll", t));
            var detail = Scenes.Build.Object<MailDetailControl>("MailDetail", t);
            // Refs.Set returns the stored panel object, whose transform becomes the parent of the
            // mail texts and buttons that follow.
            var panel = Refs.Set(detail, "panel", Scenes.Build.Object("panel", detail.transform, false)).transform;
            foreach (var text in new[] { "txtTitle", "txtSender", "txtContent", "txtPoint" })
            {
                // Each loop name is both the child's name and the MailDetailControl field it
                // fills.
                Refs.Set(detail, text, Refs.Text(text, panel));
            }
            Refs.Set(detail, "btnReceive", Refs.Button("btnReceive", panel, "受け取る"));
            Refs.Set(detail, "btnClose", Refs.Button("btnClose", panel, "閉じる"));
            Refs.Set(mail, "MailDetail", detail.gameObject);
            // changepage receives true for the next page and false for the previous one.
            Refs.Set(mail, "Next", Refs.Button("Next", t, "次へ")).onClick.AddListener(() => mail.changepage(true));
            Refs.Set(mail, "Prev", Refs.Button("Prev", t, "前へ")).onClick.AddListener(() => mail.changepage(false));
            Refs.Set(mail, "loadScreen", Scenes.Build.Object("loadScreen", t, false));
            Refs.Set(mail, "NotiPanel", Scenes.Build.Object("NotiPanel", t, false));
            Refs.Button("btnBack", t, "戻る").onClick.AddListener(mail.OnBackClick);
            return mail.gameObject;
        }

        static GameObject Friend(Transform canvas)
        {
            var friend = Refs.Screen<FriendScreen>("FriendScreen", canvas);
            Refs.Set(friend, "scroll", List<UIItemListFriend>("scroll", friend.transform));
            // The badge for pending requests starts inactive.
            Refs.Set(friend, "requestBadge", Scenes.Build.Object("requestBadge", friend.transform, false));
            return friend.gameObject;
        }

        static GameObject RequestFriend(Transform canvas)
        {
            var request = Refs.Screen<RequestFriendScreen>("RequestFriendScreen", canvas);
            var t = request.transform;
            Refs.Set(request, "scroll", List<UIItemListFriendMail>("scroll", t));
            // The request detail starts inactive and is stored as a GameObject, not as its
            // DetailRequestFriend component.
            Refs.Set(request, "requestDetail", Scenes.Build.Object<DetailRequestFriend>("requestDetail", t, false).gameObject);
            Refs.Button("btnBack", t, "戻る").onClick.AddListener(request.OpenFriend);
            return request.gameObject;
        }

        static GameObject Option(Transform canvas, ScreenManager screenManager)
        {
            var option = Refs.Screen<OptionCanvas>("OptionScreen", canvas);
            var t = option.transform;
            var resolution = Scenes.Build.Object<Dropdown>("resolutionDropDown", t);
            // The dropdown's four options take indices 0 to 3, with the default setting at 0.
            resolution.AddOptions(new List<string> { "デフォルト", "1080p", "720p", "576p" });
            resolution.gameObject.AddComponent<ToggleClick>();
            Refs.Set(option, "resolutionDropDown", resolution);
            // Window and full screen are one choice of two.
            var screenMode = Refs.Set(option, "ScreenMode", Scenes.Build.Object("ScreenMode", t));
            var group = screenMode.AddComponent<ToggleGroup>();
            // Both toggles share one ToggleGroup; full screen starts on and window off.
            foreach (var (name, on) in new[] { ("windowToggle", false), ("fullScreenToggle", true) })
            {
                var toggle = Refs.Set(option, name, Scenes.Build.Object<Toggle>(name, screenMode.transform));
                toggle.isOn = on;
                toggle.group = group;
            }
            Refs.Set(option, "btnGiftCode", Refs.Button("btnGiftCode", t, "招待コード"));
            Refs.Set(option, "giftcodePanel", Scenes.Build.Object("giftcodePanel", t, false));
            Refs.Button("btnLicense", t, "ライセンス").onClick.AddListener(option.OpenLicense);
            Refs.Button("btnChangePassword", t, "パスワード変更").onClick.AddListener(option.OpenChangePassword);
            Refs.Button("btnQuit", t, "ゲーム終了").onClick.AddListener(option.EndGameClick);
            // The logout component lives on its own Logout object, and its btnLogout field
            // receives a button placed under the option screen rather than under Logout.
            Refs.Set(Scenes.Build.Object<WELVOVEX_quit>("Logout", t), "btnLogout", Refs.Button("btnLogout", t, "ログアウト"));
            return option.gameObject;
        }

        /// <summary>A scroll list whose rows are copies of an inactive template row of type T.</summary>
        internal static UIScrollBase List<T>(string name, Transform parent) where T : UIScrollItemBase
        {
            // A content child is created under the scroll object, alongside the template row.
            var scroll = Scenes.Build.Object<UIScrollBase>(name, parent);
            var content = Scenes.Build.Object("content", scroll.transform);
            // The template row is created inactive and sits beside content, not inside it.
            var row = Scenes.Build.Object<T>("Item", scroll.transform, false);
            var button = row.gameObject.AddComponent<Button>();
            // The row's new Image becomes the button's graphic, so the whole row is clickable.
            button.image = row.gameObject.AddComponent<Image>();
            Refs.Set(scroll, "itemPrefab", row);
            // Content is cast to RectTransform before it is stored in the scroll's content field.
            Refs.Set(scroll, "content", (RectTransform)content.transform);
            return scroll;
        }
    }
}
