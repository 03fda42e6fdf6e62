using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine.UI;
using UnityEngine;
using Vuplex.WebView;
using B = Scenes.Build;

namespace Scenes
{
    /// <summary>
    /// The home scene's profile, garage, store, mission and ranking screens, joined into the screen objects that
    /// ScreenManager opens, and the subscription's payment page (IAPManager). Each list's rows are copies of an
    /// inactive template row "Item"; the tab buttons of the store and the garage carry a "NewBadge" child. What a
    /// screen's code only reads or shows is left to the engine, which fills each empty reference with a child
    /// named after its field.
    /// </summary>
    public static class Screens
    {
        /// <summary>
        /// The player detail's ride history: rows are copies of "HistorySlot", kept active under an inactive holder
        /// so that the copies show.
        /// </summary>
        public static GameObject HistorySlot(Transform detail)
        {
            var templates = B.Object("Templates", detail, false);
            var slot = B.Object<HistorySlot>("HistorySlot", templates.transform);
            var t = slot.transform;
            B.Set(slot, "txtRanking", B.Text("txtRanking", t), "txtCourseName", B.Text("txtCourseName", t), "txtDate", B.Text("txtDate", t),
                "txtTime", B.Text("txtTime", t));
            return slot.gameObject;
        }

        // ---- store

        /// <summary>
        /// The store: a main panel with the five category buttons (frame, shirt and helmet with their "new"
        /// badges, items, points), a panel per category (list, balance, price of the chosen one, buy button and a
        /// back button), the notice after a purchase and the payment page (web view) with its close button.
        /// </summary>
        public static GameObject Store(Transform canvas)
        {
            var store = Refs.Screen<StoreScreen>("StoreScreen", canvas);
            var t = store.transform;
            var main = B.Object("m_main", t, false);
            B.Set(store, "m_main", main, "m_pointTextInMain", B.Text("m_pointTextInMain", main.transform));
            foreach (var (name, label) in new[] { ("m_framButton", "フレーム"), ("m_shirtButton", "ウェア"), ("m_helmetButton", "ヘルメット") })
            {
                var tab = B.Button(name, main.transform, label);
                B.Object("NewBadge", tab.transform, false);
                B.Set(store, name, tab);
            }
            var itemButton = B.Button("m_itemButton", main.transform, "アイテム");
            var pointButton = B.Button("m_pointStoreButton", main.transform, "ポイント");
            B.Set(store, "m_itemButton", itemButton, "m_pointStoreButton", pointButton);

            StoreCategory(store, main, "m_frame", "m_frameBicycleScroll", Cells<BicycleItemStore>, "m_pointTextInBicycle", "m_priceTextBuyBicycle", "m_buyBicycleButton", 1);
            StoreCategory(store, main, "m_shirt", "m_avatarStoreScroll", Cells<ShirtItemStore>, "m_pointTextInShirt", "m_priceTextBuyAvatar", "m_buyAvatarButton", 2);
            StoreCategory(store, main, "m_helmet", "m_helmetStoreScroll", Cells<HelmetItemStore>, "m_pointTextInHelmet", "m_priceTextBuyHelmet", "m_buyHelmetButton", 3);
            var items = StoreCategory(store, main, "m_item", "m_specialItemStoreScroll", Cells<SpecialItemStore>, "m_pointTextInSpecialItem", "m_priceTextBuySpecialItem", "m_buyItemButton", 4);
            var points = StoreCategory(store, main, "m_point", "m_pointItemStoreScroll", Cells<PointStoreItem>, "m_pointTextInPointStore", "m_priceTextBuyPointItem", "m_buyPointButton", 5);
            // The item and point buttons show their panels themselves; the store only fills the lists.
            itemButton.onClick.AddListener(() => { main.SetActive(false); items.SetActive(true); });
            pointButton.onClick.AddListener(() => { main.SetActive(false); points.SetActive(true); });

            var notice = B.Panel("m_notice", t, false);
            B.Text("Text", notice.transform, "購入しました。ガレージで装備できます。");
            B.Button("btnClose", notice.transform, "閉じる").onClick.AddListener(() => notice.SetActive(false));

            var payment = B.Object("Payment", t);
            var webView = B.Object<CanvasWebViewPrefab>("CanvasWebViewPrefab", payment.transform);
            var view = webView.gameObject.AddComponent<RawImage>();
            view.enabled = false;
            var closePayment = B.Button("btnClosePaymentWebView", payment.transform, "閉じる", false);
            closePayment.onClick.AddListener(store.ClosePayment);
            B.Set(store, "m_notice", notice, "paymentCanvasWebViewPrefab", webView, "paymentCanvasWebView", view,
                "btnClosePaymentWebView", closePayment.gameObject, "paymentLoading", B.Object("paymentLoading", payment.transform, false));
            return store.gameObject;
        }

        /// <summary>A category panel of the store; its back button (ControllCateItemStore) returns to the main panel.</summary>
        static GameObject StoreCategory(StoreScreen store, GameObject main, string panelName, string scrollName, Func<string, Transform, bool, UIScrollBase> list,
            string pointText, string priceText, string buyButton, int type)
        {
            var panel = B.Object(panelName, store.transform, false);
            var t = panel.transform;
            B.Set(store, scrollName, list(scrollName, t, true), pointText, B.Text(pointText, t), priceText, B.Text(priceText, t),
                buyButton, B.Button(buyButton, t, "購入する"));
            if (panelName == "m_frame" || panelName == "m_shirt" || panelName == "m_helmet") B.Set(store, panelName, panel);
            B.Set(panel.AddComponent<ControllCateItemStore>(), "idtype", type, "btnBack", B.Button("btnBack", t, "戻る"), "_storeScreen", store);
            return panel;
        }

        /// <summary>
        /// A list of store or garage cells: name, price, thumbnail, the "used" and "bought" marks, the new badge
        /// and, in the store, the cell's own buy button.
        /// </summary>
        static UIScrollBase Cells<T>(string name, Transform parent, bool store) where T : UIStoreItemBase
        {
            var scroll = B.Object<UIScrollBase>(name, parent);
            var content = B.Object("content", scroll.transform);
            var cell = B.Object<T>("Item", scroll.transform, false);
            var c = cell.transform;
            var click = B.Button("btnClick", c, "選択");
            var fields = new List<object>
            {
                "btnClick", click, "m_thumb", B.Object<Image>("m_thumb", c), "m_select", B.Object<Image>("m_select", c),
                "m_newBadge", B.Object("m_newBadge", c, false), "isStore", store, "price", B.Text("price", c),
                "used", B.Object("used", c, false), "bought", B.Object("bought", c, false),
                // Frames, shirts and helmets have their own buy button in the store.
                "btnBuy", store && typeof(T) != typeof(SpecialItemStore) && typeof(T) != typeof(PointStoreItem) ? B.Button("btnBuy", c, "購入") : B.Empty<Button>(),
            };
            if (typeof(T) != typeof(PointStoreItem)) fields.AddRange(new object[] { "m_txtName", B.Text("m_txtName", c) });
            if (typeof(T) == typeof(SpecialItemStore) || typeof(T) == typeof(PointStoreItem))
                fields.AddRange(new object[] { "m_txtAmount", B.Text("m_txtAmount", c), "m_txtPrice", B.Text("m_txtPrice", c) });
            B.Set(cell, fields.ToArray());
            B.Set(scroll, "itemPrefab", cell, "content", (RectTransform)content.transform);
            return scroll;
        }

        // ---- ranking

        /// <summary>
        /// The leaderboard: the user's own rank above the list of places (RankingItem rows), a click on a row opens
        /// that rider's card (PlayerInforSR), and a back button that closes the screen.
        /// </summary>
        public static GameObject Ranking(Transform canvas, UnityEngine.Events.UnityAction close)
        {
            var screen = Refs.Screen<RankingScreen>("RankingScreen", canvas);
            var t = screen.transform;
            var main = B.Object("mainPanel", t);
            var m = main.transform;
            var scroll = B.Object<UIScrollBase>("_scroll", m);
            var content = B.Object("content", scroll.transform);
            var row = Rank(B.Object<RankingItem>("Item", scroll.transform, false));
            var button = row.gameObject.AddComponent<Button>();
            button.image = row.gameObject.AddComponent<Image>();
            B.Set(row, "btnClick", button);
            B.Set(scroll, "itemPrefab", row, "content", (RectTransform)content.transform);

            var card = B.Object<PlayerInforSR>("PlayerInfo", t, false);
            var c = card.transform;
            B.Set(card, "btnBack", B.Button("btnBack", c, "戻る"), "imgAvatar", B.Object<Image>("imgAvatar", c), "txtNickname", B.Text("txtNickname", c),
                "txtTitle", B.Text("txtTitle", c), "txtIntroduction", B.Text("txtIntroduction", c), "txtTotalDistance", B.Text("txtTotalDistance", c),
                "txtTotalTime", B.Text("txtTotalTime", c), "txtTotalCalories", B.Text("txtTotalCalories", c));
            B.Button("btnBack", m, "戻る").onClick.AddListener(close);
            B.Set(screen, "_scroll", scroll, "_myRankInfo", Rank(B.Object<RankingItem>("MyRank", m)), "mainPanel", main, "_playerInfo", card,
                "loading", B.Object("loading", t, false));
            return screen.gameObject;
        }

        static RankingItem Rank(RankingItem item)
        {
            var t = item.transform;
            return B.Set(item, "txtPosition", B.Text("txtPosition", t), "imgRankIndex", B.Object<Image>("imgRankIndex", t, false),
                "imgAvatar", B.Object<Image>("imgAvatar", t), "txtNickname", B.Text("txtNickname", t), "txtScore", B.Text("txtScore", t),
                "imgRank", B.Object<Image>("imgRank", t, false));
        }

        // ---- subscription

        /// <summary>IAPManager with the payment page of a subscription and its close button.</summary>
        public static GameObject Subscription()
        {
            var manager = B.Object<IAPManager>("IAPManager");
            var panel = B.Object("Payment", manager.transform);
            B.Set(manager, "paymentPanel", panel, "paymentWebView", B.Object<CanvasWebViewPrefab>("CanvasWebViewPrefab", panel.transform),
                "btnClosePayment", B.Button("btnClose", panel.transform, "閉じる"));
            return manager.gameObject;
        }

        // ---- profile

        /// <summary>
        /// The profile editor: nickname, introduction, weight, height and gender, the birthday as three dropdowns
        /// whose captions are the screen's day, month and year, the avatar grid and picture picker, and the QR of
        /// the user id (a click on it opens the large one). detail is the player detail's information panel.
        /// </summary>
        public static GameObject Profile(Transform canvas, PlayerInformationController detail)
        {
            var screen = Refs.Screen<ProfileScreen>("ProfileScreen", canvas);
            var t = screen.transform;
            var picker = screen.gameObject.AddComponent<ImagePicker>();
            var preview = B.Object<Image>("PreviewIcon", t);
            picker.previewLogo = preview;

            var birthday = new List<Text>();
            foreach (var (name, first, last) in new[] { ("dpYear", 1940, DateTime.Now.Year), ("dpMonth", 1, 12), ("dpDay", 1, 31) })
            {
                var dropdown = B.Dropdown(name, t);
                dropdown.AddOptions(new[] { "0" }.Concat(Enumerable.Range(first, last - first + 1).Select(i => i.ToString())).ToList());
                birthday.Add(dropdown.captionText);
            }
            var gender = B.Dropdown("gender", t);
            gender.AddOptions(new List<string> { "未設定", "男性", "女性" });

            var grid = B.Object<UIScrollGrid>("scrollIcon", t);
            var content = B.Object("content", grid.transform);
            var icon = B.Object<UIScrollItem>("Item", grid.transform, false);
            var iconButton = B.Button("btnClick", icon.transform);
            B.Set(icon, "btnClick", iconButton, "icon", iconButton.image);
            B.Set(grid, "itemPrefab", icon, "content", (RectTransform)content.transform);

            var panel = B.Panel("selectAvatarPanel", t, false);
            var qr = B.Object<Image>("imgQRCode", t);
            qr.gameObject.AddComponent<Button>().image = qr;
            var qrPanel = B.Panel("qrCodePanel", t, false);
            B.Button("btnClose", qrPanel.transform, "×").onClick.AddListener(() => qrPanel.SetActive(false));

            B.Set(screen, "Nickname", B.Input("Nickname", t), "PR", B.Input("PR", t), "weightIF", B.Input("weightIF", t),
                "year", birthday[0], "month", birthday[1], "day", birthday[2],
                "height", B.Dropdown("height", t), "weight", B.Dropdown("weight", t), "gender", gender,
                "AvaIcon", B.Object<Image>("AvaIcon", t), "PreviewIcon", preview, "imgPicker", picker, "scrollIcon", grid,
                "openPicker", B.Button("openPicker", t, "アイコン変更"), "selectAvatarPanel", panel,
                "applyChange", B.Button("applyChange", t, "保存"), "btnBack", B.Button("btnBack", t, "戻る"),
                "playerDetailScreen", detail, "imgQRCode", qr, "txtQrCode", B.Text("txtQrCode", t),
                "qrCodePanel", qrPanel, "imgQRCodePanel", B.Object<Image>("imgQRCodePanel", qrPanel.transform),
                "txtQrCodePanel", B.Text("txtQrCodePanel", qrPanel.transform));
            // The picture picker and its cancel sit on the avatar panel, with the icon grid.
            var p = panel.transform;
            B.Set(screen, "pickerImage", B.Button("pickerImage", p, "画像を選択"), "cancelPicker", B.Button("cancelPicker", p, "キャンセル"));
            B.Button("btnOK", p, "OK").onClick.AddListener(() => panel.SetActive(false));
            grid.transform.SetParent(p, false);
            return screen.gameObject;
        }

        // ---- garage

        /// <summary>
        /// The garage: a main panel with the four category buttons (frame, shirt, helmet with their "new" badges,
        /// items), a panel per category with its list of owned things and its back button, the frame colour slider
        /// (ColorFade) on the frame panel, the description of the equipped bicycle and the close button, which saves.
        /// </summary>
        public static GameObject Garage(Transform canvas, ScreenManager screenManager)
        {
            var screen = Refs.Screen<GarageScreen>("GarageScreen", canvas);
            var t = screen.transform;
            var main = B.Object("m_main", t, false);
            var frame = Category(screen, "m_frame", "m_frameBicycleScroll", "m_framButtonBack", Cells<BicycleItemStore>);
            var shirt = Category(screen, "m_shirt", "m_avatarStoreScroll", "m_shirtButtonBack", Cells<ShirtItemStore>);
            var helmet = Category(screen, "m_helmet", "m_helmetStoreScroll", "m_helmetButtonBack", Cells<HelmetItemStore>);
            var items = Category(screen, "m_item", "m_specialItemStoreScroll", "m_itemButtonBack", Cells<SpecialItemStore>);
            foreach (var (name, label) in new[] { ("m_framButton", "フレーム"), ("m_shirtButton", "ウェア"), ("m_helmetButton", "ヘルメット") })
            {
                var tab = B.Button(name, main.transform, label);
                B.Object("NewBadge", tab.transform, false);
                B.Set(screen, name, tab);
            }
            // The items button shows its panel itself; the garage only fills the list.
            var itemButton = B.Button("m_itemButton", main.transform, "アイテム");
            itemButton.onClick.AddListener(() => { main.SetActive(false); items.SetActive(true); });
            items.transform.Find("m_itemButtonBack").GetComponent<Button>().onClick.AddListener(() => { items.SetActive(false); main.SetActive(true); });

            var slider = B.Object<Slider>("frameColor", frame.transform);
            var handle = B.Object<Image>("Handle", slider.transform);
            slider.handleRect = handle.rectTransform;
            var colorFade = B.Set(slider.gameObject.AddComponent<ColorFade>(), "slider", slider, "handle", handle, "garageScreen", screen);

            var close = B.Button("btnClose", t, "閉じる");
            close.onClick.AddListener(() => screenManager.OpenGarageScreen(false));
            B.Set(screen, "m_main", main, "m_frame", frame, "m_shirt", shirt, "m_helmet", helmet, "m_itemButton", itemButton,
                "m_backButton", B.Button("m_backButton", main.transform, "戻る"), "btnClose", close, "CF", colorFade,
                "descriptionText", B.Text("descriptionText", t), "modelShowRoom", B.Object("modelShowRoom", t),
                "btnsDisables", new List<Button>(),
                // The preview is the home scene's rider, found when the garage starts.
                "customPlayer", B.Empty<CustomPlayer>(), "showRoomCustomPlayer", B.Empty<CustomPlayer>());
            return screen.gameObject;
        }

        /// <summary>A category panel of the garage with its list and back button.</summary>
        static GameObject Category(GarageScreen garage, string panelName, string scrollName, string backName, Func<string, Transform, bool, UIScrollBase> list)
        {
            var panel = B.Object(panelName, garage.transform, false);
            B.Set(garage, scrollName, list(scrollName, panel.transform, false), backName, B.Button(backName, panel.transform, "戻る"));
            return panel;
        }

        // ---- missions

        /// <summary>
        /// The missions: three tabs (limited, daily, total) whose toggles show their lists, the mission count and
        /// points, the claim-all button, the claim notice and the prize panel of a claim-all.
        /// </summary>
        public static GameObject Mission(Transform canvas)
        {
            var screen = Refs.Screen<MissionScreen>("MissionScreen", canvas);
            var t = screen.transform;
            var tabs = B.Object<ToggleGroup>("Tabs", t);
            var fields = new List<object>();
            foreach (var (tab, list, label) in new[] { ("limitMissionToggle", "scrollLimitMission", "期間限定"), ("dailyMissionToggle", "scrollDailyMission", "デイリー"), ("generalMissionToggle", "scrollGeneralMission", "通常") })
            {
                var toggle = B.Toggle(tab, tabs.transform, tab == "limitMissionToggle", label);
                toggle.group = tabs;
                var scroll = MissionList(list, t, tab == "limitMissionToggle");
                toggle.onValueChanged.AddListener(scroll.gameObject.SetActive);
                fields.AddRange(new object[] { tab, toggle, list, scroll });
            }
            var prizePanel = B.Panel("prizePanel", t, false);
            var prizeScroll = B.Object("prizeScroll", prizePanel.transform);
            var prize = B.Object<UIItemPrize>("UIItemPrize", B.Object("Templates", t, false).transform);
            prize.pointText = B.Text("pointText", prize.transform);
            prize.rewardIcon = B.Object<Image>("rewardIcon", prize.transform);
            var claimNotify = B.Panel("claimNotify", t, false);
            fields.AddRange(new object[]
            {
                "txtPoint", B.Text("txtPoint", t), "txtMissionNumber", B.Text("txtMissionNumber", t), "limitTime", B.Text("limitTime", t),
                "btnClaimAllReward", B.Button("btnClaimAllReward", t, "一括受け取り"), "emptyMission", B.Text("emptyMission", t, "ミッションはありません").gameObject,
                "claimNotify", claimNotify, "claimPointText", B.Text("claimPointText", claimNotify.transform),
                "claimRewardIcon", B.Object<Image>("claimRewardIcon", claimNotify.transform),
                "prizePanel", prizePanel, "prizeScroll", prizeScroll, "uiItemPrize", prize,
            });
            B.Set(screen, fields.ToArray());
            return screen.gameObject;
        }

        /// <summary>A list of missions: each row has its name, progress, reward and the claim button ("受け取る").</summary>
        static UIScrollBase MissionList(string name, Transform parent, bool active)
        {
            var scroll = B.Object<UIScrollBase>(name, parent, active);
            var content = B.Object("content", scroll.transform);
            var row = B.Object<UIScrollItemMission>("Item", scroll.transform, false);
            var r = row.transform;
            var button = row.gameObject.AddComponent<Button>();
            button.image = row.gameObject.AddComponent<Image>();
            B.Set(row, "btnClick", button, "nameMission", B.Text("nameMission", r), "slide", B.Object<Slider>("slide", r),
                "point", B.Text("point", r), "currentValue", B.Text("currentValue", r), "rewardThumb", B.Object<Image>("rewardThumb", r));
            row.btnClaimPrize = B.Button("btnClaimPrize", r, "受け取る");
            row.btnInProgress = B.Button("btnInProgress", r, "進行中", false);
            B.Set(scroll, "itemPrefab", row, "content", (RectTransform)content.transform);
            return scroll;
        }
    }
}
