using UnityEngine;
using UnityEngine.UI;
using B = Scenes.Build;

namespace Scenes
{
    /// <summary>
    /// Register: RegisterScreen with its steps in the order of its list (e-mail, mail token,
    /// password, gender, birthday and country, height and weight, nickname and icon, shirt, bike),
    /// the first one shown; Back, Next, Default and Register below them; the model stage with the
    /// shirt and bike cameras.
    /// </summary>
    public static class Register
    {
        static readonly string[] Countries = { "日本", "アメリカ", "イギリス", "フランス", "ドイツ", "中国", "韓国", "台湾", "その他" };

        public static void Build()
        {
            B.Object<Zenject.SceneContext>("SceneContext");
            B.CameraAndEvents();
            var stage = B.Object("Stage").transform;
            var parentModel = B.Object("parentModel", stage).transform;
            var avatarCam = B.Object<Camera>("AvatarCam", stage, false).gameObject;
            var bikeCam = B.Object<Camera>("BikeCam", stage, false).gameObject;

            var canvas = B.Canvas();
            var screen = B.Object("RegisterScreen", canvas);
            screen.AddComponent<InputFieldControl>();
            var steps = new System.Collections.Generic.List<GameObject>
            {
                Mail(screen.transform), Token(screen.transform), Password(screen.transform), Gender(screen.transform),
                Birthday(screen.transform), Body(screen.transform), Nickname(screen.transform),
                Store(screen.transform, "NewAccount4Screen_Avatar", parentModel, true),
                Store(screen.transform, "NewAccount4Screen_Bike", parentModel, false)
            };
            steps[0].SetActive(true);

            B.Set(screen.AddComponent<RegisterScreen>(), "listScreenNewAccount", steps,
                "btnBack", B.Button("btnBack", screen.transform, "戻る"), "btnNext", B.Button("btnNext", screen.transform, "次へ"),
                "btnDefault", B.Button("btnDefault", screen.transform, "デフォルト", false),
                "btnRegister", B.Button("btnRegister", screen.transform, "登録", false),
                "parentModel", parentModel, "AvatarCam", avatarCam, "BikeCam", bikeCam, "forMobile", true);
        }

        static GameObject Mail(Transform parent)
        {
            var step = B.Object("NewAccount0Screen", parent, false);
            return B.Set(step.AddComponent<NewAccount0Screen>(), "inputEmail", B.Input("inputEmail", step.transform),
                "inputConfirmEmail", B.Input("inputConfirmEmail", step.transform)).gameObject;
        }

        static GameObject Token(Transform parent)
        {
            var step = B.Object("NewAccount0_1Screen", parent, false);
            return B.Set(step.AddComponent<NewAccount0_1Screen>(), "inputToken", B.Input("inputToken", step.transform)).gameObject;
        }

        static GameObject Password(Transform parent)
        {
            var step = B.Object("NewAccount1Screen", parent, false);
            var password = B.Input("inputPassword", step.transform, true);
            var confirm = B.Input("inputConfirmPassword", step.transform, true);
            TitleScene.ShowPasswordToggle("showPassword", step.transform, password);
            TitleScene.ShowPasswordToggle("showConfirmPassword", step.transform, confirm);
            return B.Set(step.AddComponent<NewAccount1Screen>(), "inputPassword", password, "inputConfirmPassword", confirm).gameObject;
        }

        static GameObject Gender(Transform parent)
        {
            var step = B.Object("NewAccount2_0Screen", parent, false);
            var male = B.Button("male", step.transform, "男性");
            var female = B.Button("female", step.transform, "女性");
            male.spriteState = new SpriteState { pressedSprite = Resources.Load<Sprite>("UI/Register/male_off") };
            female.spriteState = new SpriteState { pressedSprite = Resources.Load<Sprite>("UI/Register/female_off") };
            return B.Set(step.AddComponent<NewAccount2_0Screen>(), "male", male, "female", female).gameObject;
        }

        static GameObject Birthday(Transform parent)
        {
            var step = B.Object("NewAccount2Screen", parent, false);
            var nationality = B.Dropdown("dpNationality", step.transform);
            nationality.AddOptions(new System.Collections.Generic.List<string>(Countries));
            B.Set(step.AddComponent<NewAccount2Screen>(), "dpYear", B.Dropdown("dpYear", step.transform), "dpMonth", B.Dropdown("dpMonth", step.transform),
                "dpDay", B.Dropdown("dpDay", step.transform), "dpNationality", nationality);
            return step;
        }

        static GameObject Body(Transform parent)
        {
            var step = B.Object("NewAccount2_1Screen", parent, false);
            B.Set(step.AddComponent<NewAccount2_1Screen>(), "dpheight", B.Dropdown("dpheight", step.transform), "dpWeight", B.Dropdown("dpWeight", step.transform));
            return step;
        }

        /// <summary>The nickname, the built-in icons (a grid) and the picture picker.</summary>
        static GameObject Nickname(Transform parent)
        {
            var step = B.Object("NewAccount3Screen", parent, false);
            var grid = B.Object<UIScrollGrid>("scrollIcon", step.transform);
            var icon = B.Object<UIScrollItem>("IconItem", grid.transform);
            var iconButton = B.Button("btnClick", icon.transform);
            B.Set(icon, "btnClick", iconButton, "icon", iconButton.image, "imageNomarl", Resources.Load<Sprite>("UI/Register/icon_frame"),
                "imageHighlight", Resources.Load<Sprite>("UI/Register/icon_frame_selected"));
            B.Set(grid, "itemPrefab", icon);
            var logo = B.Object<Image>("imgLogo", step.transform);
            var picker = step.AddComponent<ImagePicker>();
            picker.previewLogo = logo;
            return B.Set(step.AddComponent<NewAccount3Screen>(), "inputNickname", B.Input("inputNickname", step.transform), "imgLogo", logo,
                "browseImage", B.Button("browseImage", step.transform, "画像を選択"), "imgPicker", picker, "scrollIcon", grid).gameObject;
        }

        /// <summary>The free shirts (isChangeAvatar) or bikes with the frame colour slider, as cells without a buy button.</summary>
        static GameObject Store(Transform parent, string name, Transform parentModel, bool shirts)
        {
            var step = B.Object(name, parent, false);
            var list = B.Object<UIScrollBase>("m_storeScroll", step.transform);
            var cell = shirts ? (UIStoreItemBase)B.Object<ShirtItemStore>("Cell", list.transform) : B.Object<BicycleItemStore>("Cell", list.transform);
            B.Set(cell, "btnClick", B.Button("btnClick", cell.transform), "btnBuy", B.Empty<Button>(), "m_txtName", B.Text("m_txtName", cell.transform));
            B.Set(list, "itemPrefab", cell);

            var slider = B.Object<Slider>("slider_color", step.transform, !shirts);
            B.Object<Image>("Background", slider.transform);
            slider.fillRect = B.Object<Image>("Fill", slider.transform).rectTransform;
            slider.handleRect = B.Object<Image>("Handle", slider.transform).rectTransform;

            var store = step.AddComponent<NewAccount4Screen>();
            store.isChangeAvatar = shirts;
            return B.Set(store, "parentModel", parentModel, "m_storeScroll", list, "slider_color", slider,
                "imageNomarl", Color.white, "imageHighlight", Color.yellow).gameObject;
        }
    }
}
