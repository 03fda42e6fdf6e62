using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Vuplex.WebView;
using B = Scenes.Build;

namespace Scenes
{
    /// <summary>
    /// LiveStreamScene (build index 5), reached from TopScene: LivestreamController with the header and the tabs
    /// (MainMenu), the three tab sections (listMain: the live list from api/live with the upcoming stream, the
    /// archive videos in a row per category with each category's whole list, the VR courses to spectate), and the
    /// watch screen: the web view (zoomed by UIZoomScreen), the title with the description (ExpandButton) and the
    /// live chat (LivechatManager). A tab section that shows closes the watch screen and brings the menu back.
    /// The VR course element and the chat line are templates kept under an inactive holder.
    /// </summary>
    public static class LiveStreamScene
    {
        /// <summary>The archive's rows: the Vimeo tag of the category and its title; "" takes the untagged videos.</summary>
        static readonly (string cate, string title)[] Categories =
        {
            ("race", "レース動画"), ("training", "トレーニング"), ("documentary", "ドキュメンタリー"), ("", "その他"),
        };

        public static void Build()
        {
            B.Object<Zenject.SceneContext>("SceneContext");
            B.CameraAndEvents();
            B.Object<DownloadImageManager>("DownloadImageManager");
            // The purchase popup's yes goes through IAPManager (its class comes with the store's job).
            B.Object<IAPManager>("IAPManager");
            // VR spectating goes on into the ride scene, which reads the trainer through BLEManager (the home scene's
            // device screen makes it too; PlayerManager comes with the first scene).
            if (Object.FindObjectOfType<BLEManager>() == null)
            {
                B.Object<BLEManager>("BLEManager");
            }
            var canvas = B.Canvas();
            var templates = B.Object("Templates", canvas, false).transform;

            var controller = B.Object<LivestreamController>("LivestreamController", canvas);
            var mainMenu = MainMenu(canvas, controller);
            var live = LiveSection(canvas, controller);
            var archive = ArchiveSection(canvas, controller);
            var vr = VRSection(canvas, controller, templates);
            var detail = Detail(canvas, controller);
            var watch = WatchScreen(canvas, controller, templates, out var videoTitle, out var videoDes);
            // A played archive video shows its title and description on the watch screen.
            foreach (var row in archive.GetComponentsInChildren<CateVimeo>(true))
            {
                row.VideoTitle = videoTitle;
                row.VideoDes = videoDes;
            }
            detail.VideoTitle = videoTitle;
            detail.VideoDes = videoDes;
            var loading = B.Panel("Loading", canvas, false);
            B.Text("Text", loading.transform, "読み込み中…");

            var sections = new List<GameObject> { live, archive, vr };
            foreach (var section in sections)
            {
                section.AddComponent<OnEnableListenerComponent>().OnEnableEvent += () =>
                {
                    watch.SetActive(false);
                    mainMenu.SetActive(true);
                };
            }
            B.Set(controller,
                "listMain", sections, "MainMenu", mainMenu, "WatchVideoScreen", watch, "LoadingPanel", loading,
                "loadingPanelPlaceHolder", (RectTransform)canvas, "detailVimeo", detail,
                "_fullScreenScript", new TextAsset("document.documentElement.requestFullscreen();"),
                "downloadScreen", B.Object<DownloadScreen>("DownloadScreen", canvas, false),
                "listCourse", new List<Course>(), "listContent", new List<GameObject>());
        }

        /// <summary>The header (the rider's name, icon, points and rank; back to the top scene) and the tabs.</summary>
        static GameObject MainMenu(Transform canvas, LivestreamController controller)
        {
            var menu = B.Object("MainMenu", canvas);
            var header = B.Object("Header", menu.transform).transform;
            var tabs = B.Object("Tabs", menu.transform).transform;
            var liveButton = B.Button("liveButton", tabs, "ライブ");
            var archiveButton = B.Button("ArchiveButton", tabs, "アーカイブ");
            var vrButton = B.Button("VRButton", tabs, "VR");
            liveButton.onClick.AddListener(() => controller.InitMainData(0));
            archiveButton.onClick.AddListener(() => controller.InitMainData(1));
            vrButton.onClick.AddListener(() => controller.InitMainData(2));
            B.Set(controller,
                "txtNickname", B.Text("txtNickname", header), "imgIcon", B.Object<Image>("imgIcon", header),
                "point", B.Text("point", header), "rankImage", B.Object<Image>("rankImage", header, false),
                "BackToTop", B.Button("BackToTop", header, "TOP"),
                "liveButton", liveButton, "ArchiveButton", archiveButton, "VRButton", vrButton);
            return menu;
        }

        /// <summary>
        /// The live tab: the stream on now (with its watch button) and the list of every stream on now, the upcoming
        /// stream, and the notices when there is none. The code shows and hides the panels through the parents of
        /// their texts and images, so those sit at the depths it reaches.
        /// </summary>
        static GameObject LiveSection(Transform canvas, LivestreamController controller)
        {
            var section = B.Object("LiveSection", canvas, false);
            var t = section.transform;
            var overview = B.Object("Frame", B.Object("Overview", t).transform).transform;
            var upcoming = B.Object("Upcoming", t).transform;
            var info = B.Object("Info", B.Object("Panel", B.Object("LiveNow", t).transform).transform).transform;
            var texts = B.Object("Texts", info).transform;
            B.Text("Label", upcoming, "配信予定");
            B.Set(controller,
                "NovideoPlaceholder", Notice("NoVideo", t, "ライブ配信はありません"),
                "ThumbnailImage", B.Object<Image>("ThumbnailImage", overview), "OverviewText", B.Text("OverviewText", overview),
                "upcomingThumbnail", OnlineImage("upcomingThumbnail", upcoming), "upcomingTitle", B.Text("upcomingTitle", upcoming),
                "upcomingDate", B.Text("upcomingDate", upcoming), "upcomingTime", B.Text("upcomingTime", upcoming),
                "LiveTitle", B.Text("LiveTitle", texts), "LiveDes", B.Text("LiveDes", texts),
                "LiveThumbnail", OnlineImage("LiveThumbnail", info), "btnWatchLive", B.Button("btnWatchLive", info, "視聴する"),
                "ListLivePlaceHolder", Notice("NoLive", t, "配信中のライブはありません"),
                "scrollLive", VideoList("LiveList", t, "LiveItem"),
                "LiveLogo", B.Object<Image>("LiveLogo", info).gameObject);
            return section;
        }

        /// <summary>
        /// The archive tab: a row per category (ControllCateVimeo), each with its first videos and a button to the
        /// category's whole list. The event and documentary lists of the older layout stay in the scene, hidden.
        /// </summary>
        static GameObject ArchiveSection(Transform canvas, LivestreamController controller)
        {
            var section = B.Object("ArchiveSection", canvas, false);
            var categories = B.Object<ControllCateVimeo>("Categories", section.transform);
            var rows = new List<CateVimeo>();
            var titles = new List<string>();
            foreach (var (cate, title) in Categories)
            {
                var row = B.Object<CateVimeo>("Cate_" + (cate == "" ? "other" : cate), categories.transform);
                row.cate = cate;
                row.btnMore = B.Button("btnMore", row.transform, "もっと見る");
                row.live = controller;
                row.noticeNull = Notice("noticeNull", row.transform, "動画はありません");
                B.Set(row, "textTitle", B.Text("textTitle", row.transform, title), "scrollVimeo", VideoList("Videos", row.transform, "VideoItem"),
                    "listObjVimeo", new List<ItemListVimeo>());
                rows.Add(row);
                titles.Add(title);
            }
            B.Set(categories, "listCate", rows, "listTitle", titles);

            var old = B.Object("Old", section.transform, false).transform;
            B.Set(controller,
                "cateVimeo", categories, "scrollVideo", VideoList("EventVideos", old, "VideoItem"),
                "scrollVideo2", VideoList("DocumentaryVideos", old, "VideoItem"),
                "moreEvent", B.Button("moreEvent", old, "もっと見る"), "moreDocument", B.Button("moreDocument", old, "もっと見る"));
            return section;
        }

        /// <summary>The VR tab: an element per VR course (from the template), to spectate its ride or get its video.</summary>
        static GameObject VRSection(Transform canvas, LivestreamController controller, Transform templates)
        {
            var section = B.Object("VRSection", canvas, false);
            var element = B.Object<VRContentElement>("VRContent", templates);
            var t = element.transform;
            element.join = B.Button("join", t, "観戦する");
            element.downloadSource = B.Button("downloadSource", t, "ダウンロード");
            B.Set(element, "thumbnail", B.Object<Image>("thumbnail", t), "overview", B.Text("overview", t));
            B.Set(controller, "prefabVRContent", element.gameObject, "content", B.Object("Courses", section.transform).transform);
            return section;
        }

        /// <summary>A category's whole list, with its title and the way back to the archive tab.</summary>
        static DetailCategoryVimeo Detail(Transform canvas, LivestreamController controller)
        {
            var detail = B.Object<DetailCategoryVimeo>("DetailVimeo", canvas, false);
            var t = detail.transform;
            detail.uIScroll = VideoList("Videos", t, "VideoItem");
            detail.live = controller;
            B.Set(detail, "textTitle", B.Text("textTitle", t), "btnBack", B.Button("btnBack", t, "戻る"),
                "noticeNull", Notice("noticeNull", t, "動画はありません"));
            return detail;
        }

        /// <summary>
        /// The watch screen: the video box with the web view, which UIZoomScreen moves to the full-screen holder and
        /// back; the title and the description; the chat box (closed for an archive video).
        /// </summary>
        static GameObject WatchScreen(Transform canvas, LivestreamController controller, Transform templates, out Text videoTitle, out Text videoDes)
        {
            var watch = B.Object("WatchVideoScreen", canvas, false);
            var t = watch.transform;
            var vimeoScreen = B.Object("VimeoScreen", t).transform;
            var videoBox = B.Object("VideoBox", vimeoScreen).transform;
            var webView = B.Object<CanvasWebViewPrefab>("CanvasWebViewPrefab", videoBox);
            var zoomIn = B.Object("ZoomInRef", vimeoScreen).transform;
            var fullScreen = B.Object("FullScreen", canvas).transform;
            var zoomOut = B.Object("ZoomOutRef", fullScreen).transform;
            var btnZoom = B.Button("btnZoom", videoBox, "全画面");
            B.Set(controller.gameObject.AddComponent<UIZoomScreen>(),
                "btnZoom", btnZoom, "ZoomObj", (RectTransform)videoBox, "ZoomOutRef", (RectTransform)zoomOut,
                "ZoomInRef", (RectTransform)zoomIn, "webView", webView);

            var info = B.Object("Info", t).transform;
            var description = B.Object("Description", info, false);
            var expand = B.Button("btnExpand", info, "もっと見る");
            B.Set(expand.gameObject.AddComponent<ExpandButton>(), "button", expand, "expandContent", description,
                "label", expand.GetComponentInChildren<Text>(true));
            var btnBack = B.Button("btnBackToTop", t, "戻る");

            var chatBox = B.Object("ChatBox", t, false).transform;
            var chat = Chat(chatBox, templates);
            var btnShowChat = B.Button("btnShowChat", t, "チャットを表示", false);
            var stop = B.Button("BtnStopWatching", chatBox, "視聴をやめる");
            // Stopping leaves the video as the back button does: back to the tab it was opened from.
            stop.onClick.AddListener(() => btnBack.onClick.Invoke());
            B.Set(controller,
                "canvasWebViewPrefab", webView, "VimeoScreen", vimeoScreen.gameObject, "VideoBox", (RectTransform)videoBox,
                "VideoRenderer", B.Object("VideoRenderer", vimeoScreen, false), "ChatBox", (RectTransform)chatBox,
                "VideoTitle", videoTitle = B.Text("VideoTitle", info), "VideoDes", videoDes = B.Text("VideoDes", description.transform),
                "btnBackToTop", btnBack, "RightPanelBtn", B.Object("RightPanelBtn", t),
                "BtnSendChat", B.Button("BtnSendChat", chatBox, "送信"), "ChatContents", B.Input("inputChat", chatBox),
                "btnHideChat", B.Button("btnHideChat", chatBox, "チャットを隠す"), "btnCloseChat", B.Button("btnCloseChat", chatBox, "×"),
                "btnShowChat", btnShowChat, "BtnStopWatching", stop);
            return watch;
        }

        /// <summary>
        /// The live chat: the lines (at most 30, the oldest goes first) under Messages, each a copy of the chat line
        /// template kept under templates.
        /// </summary>
        public static LivechatManager Chat(Transform parent, Transform templates)
        {
            var chat = B.Object<LivechatManager>("LiveChat", parent);
            var line = B.Object("ChatMessage", templates);
            var item = line.AddComponent<UIItemLiveChat>();
            B.Set(item, "txtMessage", B.Text("txtMessage", line.transform), "Avatar", B.Object<Image>("Avatar", line.transform));
            B.Set(chat, "TextsBox", B.Object("Messages", chat.transform), "MessagePrefab", line, "MaxMessage", 30f);
            return chat;
        }

        /// <summary>A list of video rows: a thumbnail and a title, the whole row a button.</summary>
        static UIScrollBase VideoList(string name, Transform parent, string rowName)
        {
            var list = B.Object<UIScrollBase>(name, parent);
            var row = B.Object<ItemListVimeo>(rowName, list.transform, false);
            var button = row.gameObject.AddComponent<Button>();
            button.image = row.gameObject.AddComponent<Image>();
            row.VideoTitle = B.Text("VideoTitle", row.transform);
            B.Set(row, "btnClick", button, "Thumbnail", B.Object<Image>("Thumbnail", row.transform));
            B.Set(list, "itemPrefab", row, "content", (RectTransform)list.transform, "scrollRect", B.Empty<ScrollRect>());
            return list;
        }

        /// <summary>An image whose picture comes from an address (LoadOnlineImageToCanvas).</summary>
        static Image OnlineImage(string name, Transform parent)
        {
            var image = B.Object<Image>(name, parent);
            B.Set(image.gameObject.AddComponent<LoadOnlineImageToCanvas>(), "image", image);
            return image;
        }

        static GameObject Notice(string name, Transform parent, string text)
        {
            var notice = B.Object(name, parent);
            B.Text("Text", notice.transform, text);
            return notice;
        }
    }
}
