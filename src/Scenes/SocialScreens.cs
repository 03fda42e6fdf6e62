using UnityEngine.UI;
using UnityEngine;

namespace Scenes
{
    /// <summary>
    /// The mail and friend screens, joined into the screen objects that the home scene made: the mail box's
    /// page text, page buttons' labels, "receive all" and its notice; the friend list's buttons (search, sent
    /// and received requests, back), its request badge and rows with their icons; the request list's rows and
    /// the request detail, whose Yes and No buttons are the request screen's own (accept and deny) and whose OK
    /// and × close it; and the player search (SearchPlayerScreen: keyword field, search button, "nobody found"
    /// text and rows of players with their rank).
    /// </summary>
    public static class SocialScreens
    {
        public static void Join(GameObject mail, GameObject friend, GameObject requestFriend, GameObject searchPlayer)
        {
            Mail(mail);
            Friend(friend);
            RequestFriend(requestFriend);
            JoinSearch(searchPlayer);
        }

        static void Mail(GameObject screen)
        {
            var mail = screen.GetComponent<MailScreen>();
            var t = screen.transform;
            Refs.Set(mail, "PageText", Refs.Text("PageText", t));
            Refs.Set(mail, "textNext", t.Find("Next/Text").GetComponent<Text>());
            Refs.Set(mail, "textPrev", t.Find("Prev/Text").GetComponent<Text>());
            Refs.Set(mail, "btnReceiveAll", Refs.Button("btnReceiveAll", t, "一括受取"));
            Refs.Set(mail, "NotiText", Refs.Text("NotiText", t.Find("NotiPanel")));
        }

        static void Friend(GameObject screen)
        {
            var friend = screen.GetComponent<FriendScreen>();
            var t = screen.transform;
            Refs.Set(friend, "textHolder", Refs.Text("textHolder", t, "", false));
            Refs.Set(friend, "btnSearch", Refs.Button("btnSearch", t, "プレイヤー検索"));
            Refs.Set(friend, "btnRequestSent", Refs.Button("btnRequestSent", t, "申請済み"));
            Refs.Set(friend, "btnRequestReceived", Refs.Button("btnRequestReceived", t, "申請受信"));
            Refs.Set(friend, "btnBack", Refs.Button("btnBack", t, "戻る"));
            Refs.Set(friend, "txtRequestCount", Refs.Text("txtRequestCount", t.Find("requestBadge")));
            var row = t.Find("scroll/Item");
            Refs.Set(row.GetComponent<UIItemListFriend>(), "avatar", Build.Object<Image>("avatar", row));
        }

        static void RequestFriend(GameObject screen)
        {
            var request = screen.GetComponent<RequestFriendScreen>();
            var t = screen.transform;
            Refs.Set(request, "titleScreen", Refs.Text("titleScreen", t));
            Refs.Set(request, "textHolder", Refs.Text("textHolder", t, "", false));
            var row = t.Find("scroll/Item");
            Refs.Set(row.GetComponent<UIItemListFriendMail>(), "Icon", Build.Object<Image>("Icon", row));

            // The detail: the date, who asked whom, the sender; OK for a sent request, Yes and No for a received one
            // (the request screen shows them and sets what they do). The buttons start hidden, as the detail leaves
            // them when it closes.
            var detail = t.Find("requestDetail").GetComponent<DetailRequestFriend>();
            var d = detail.transform;
            foreach (var text in new[] { "Title", "Detail", "Sender" })
            {
                Refs.Set(detail, text, Refs.Text(text, d));
            }
            var ok = Refs.Set(detail, "btnOK", Refs.Button("btnOK", d, "OK", false));
            var yes = Refs.Set(request, "btnYes", Refs.Set(detail, "btnYes", Refs.Button("btnYes", d, "承認", false)));
            var no = Refs.Set(request, "btnNo", Refs.Set(detail, "btnNo", Refs.Button("btnNo", d, "拒否", false)));
            ok.onClick.AddListener(() => detail.gameObject.SetActive(false));
            Refs.Button("btnClose", d, "×").onClick.AddListener(() => detail.gameObject.SetActive(false));
        }

        /// <summary>
        /// The player search: the keyword field and its button, the "nobody found" text, and the list of players
        /// (rows from the inactive template "Item": number, icon, nickname and rank icon). The rows are the plain
        /// kind: none of the share-ride lobby's marks, so their highlight masks are left empty.
        /// </summary>
        static void JoinSearch(GameObject screen)
        {
            var search = screen.AddComponent<SearchPlayerScreen>();
            var t = screen.transform;
            Refs.Set(search, "searchBox", Build.Input("searchBox", t));
            Refs.Set(search, "btnSearch", Refs.Button("btnSearch", t, "検索"));
            Refs.Set(search, "NoneText", Refs.Text("NoneText", t, "該当するプレイヤーがいません。", false).gameObject);
            Refs.Set(search, "scroll", HomeScene.List<UIItemListPlayer>("scroll", t));
            Refs.Button("btnBack", t, "戻る").onClick.AddListener(search.Close);

            var row = t.Find("scroll/Item").GetComponent<UIItemListPlayer>();
            var r = row.transform;
            Refs.Set(row, "Index", Refs.Text("Index", r));
            Refs.Set(row, "Avatar", Build.Object<Image>("Avatar", r));
            Refs.Set(row, "Nickname", Refs.Text("Nickname", r));
            Refs.Set(row, "BG", row.GetComponent<Image>());
            Refs.Set(row, "spriteRank", Build.Object<Image>("spriteRank", r, false).gameObject);
            var none = Build.Object("None");
            Object.DestroyImmediate(none);
            Refs.Set(row, "highlightHostMask", none);
        }
    }
}
