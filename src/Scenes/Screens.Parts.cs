using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using B = Scenes.Build;

namespace Scenes
{
    /// <summary>The profile, garage and mission screens of the home scene (see Screens.cs).</summary>
    public static partial class Screens
    {
        // ---- profile (J8)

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

        // ---- garage (J9)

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

        // ---- missions (J11)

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
