using UnityEngine;
using UnityEngine.UI;

namespace Scenes
{
    public static partial class SocialScreens
    {
        /// <summary>
        /// The player search: the keyword field and its button, the "nobody found" text, and the list of players
        /// (rows from the inactive template "Item": number, icon, nickname and rank icon). The rows are the plain
        /// kind: none of the share-ride lobby's marks, so their highlight masks are left empty.
        /// </summary>
        static partial void JoinSearch(GameObject screen)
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
