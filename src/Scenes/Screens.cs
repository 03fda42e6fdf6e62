using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Vuplex.WebView;
using B = Scenes.Build;

namespace Scenes
{
    /// <summary>
    /// The home scene's profile, garage, store, mission and ranking screens, joined into the screen objects that
    /// ScreenManager opens, and the subscription's payment page (IAPManager). The profile, garage and mission
    /// screens are in Screens.Parts.cs, which builds once their classes do. Each list's rows are copies of an
    /// inactive template row "Item"; the tab buttons of the store and the garage carry a "NewBadge" child. What a
    /// screen's code only reads or shows is left to the engine, which fills each empty reference with a child
    /// named after its field.
    /// </summary>
    public static partial class Screens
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

        // ---- store (J10)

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

        // ---- ranking (J12)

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

        // ---- subscription (J10)

        /// <summary>IAPManager with the payment page of a subscription and its close button.</summary>
        public static GameObject Subscription()
        {
            var manager = B.Object<IAPManager>("IAPManager");
            var panel = B.Object("Payment", manager.transform);
            B.Set(manager, "paymentPanel", panel, "paymentWebView", B.Object<CanvasWebViewPrefab>("CanvasWebViewPrefab", panel.transform),
                "btnClosePayment", B.Button("btnClose", panel.transform, "閉じる"));
            return manager.gameObject;
        }
    }
}
