using UnityEngine;
using UnityEngine.Host;
using UnityEngine.UI;

namespace Scenes
{
    /// <summary>
    /// The popup prefabs that UIPopupManager loads by name from Resources/Popup/: each is a root with
    /// its popup class and a CanvasGroup for the fades. The popup's own fields are filled as a scene
    /// would; its buttons get an Image and a label.
    /// </summary>
    public static class Popups
    {
        public static void Register()
        {
            Prefab<UIPopupBase>("PopupOnlyOK", ("buttonYes", "OK"));
            Prefab<UIPopupYesNo>("PopupYesNo", ("buttonYes", "はい"), ("buttonNo", "いいえ"));
            Prefab<UIPopupDeleteSR>("PopupDelete", ("buttonYes", "削除"), ("buttonNo", "キャンセル"), ("btnClose", "×"));
            Prefab<UIPopupDeleteSR>("PopupDeleteSR", ("buttonYes", "削除"), ("buttonNo", "キャンセル"), ("btnClose", "×"));
            Prefab<UIPopupOverlayFull>("PopupOverlayFull", ("buttonYes", "OK"), ("btnConnectSuccess", "OK"));
        }

        private static void Prefab<T>(string name, params (string button, string label)[] buttons) where T : UIPopupBase
        {
            Engine.RegisterPrefab("Popup/" + name, () =>
            {
                var root = new GameObject(name);
                root.AddComponent<CanvasGroup>();
                Engine.Fill(root.AddComponent<T>());
                foreach (var (button, label) in buttons)
                {
                    var target = root.transform.Find(button).GetComponent<Button>();
                    target.image = target.gameObject.AddComponent<Image>();
                    Build.Object<Text>("Text", target.transform).text = label;
                }
                return root;
            });
        }
    }
}
