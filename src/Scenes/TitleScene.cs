/*
 * Builds the title scene in code: the scene context, camera and events, and the objects kept
 * across scenes come first, then a canvas whose StartScreen object gets the panels. Build makes
 * every object before wiring any, then hands them to StartScreen and LoginScreen through B.Set as
 * field-name and value pairs, so each name must match a field of that component. The panels built
 * with false start inactive and are shown by the screens. The password helpers are public and are
 * reused by the scene holding the options.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Vuplex.WebView;
using B = Scenes.Build;

namespace Scenes
{
    /// <summary>
    /// TitleScene (build index 0): the title screen. One object holds StartScreen and LoginScreen
    /// (each finds the other on it); its first child is the background group with the panels: the
    /// first-launch button, the remembered account with Start, the login form and the password reset.
    /// Beside the group: the update panel, the sign-in web view and the loading cover. The objects
    /// that live on through the scenes (sound, popups, rooms, images) start here.
    /// </summary>
    public static class TitleScene
    {
        public static void Build()
        {
            B.Object<Zenject.SceneContext>("SceneContext");
            B.CameraAndEvents();
            Singletons();
            var canvas = B.Canvas();

            var screen = B.Object("StartScreen", canvas);
            var group = B.Panel("Group", screen.transform).transform;
            var titleBG = B.Object<Image>("titleBG", group);

            // NotRememberMe and RememberMe both start hidden; StartScreen receives both and
            // decides which one to show.
            var notRemember = B.Panel("NotRememberMe", group, false).transform;
            // There are two objects named btnLogin: this one under NotRememberMe goes to
            // StartScreen's btnLogin, and the one in the Login panel goes to LoginScreen's
            // btnLogin. Any lookup by that name must therefore start from the right parent.
            var btnToLogin = B.Button("btnLogin", notRemember, "ログイン");

            var remember = B.Panel("RememberMe", group, false).transform;
            var imgIcon = B.Object<Image>("imgIcon", remember);
            var txtNickName = B.Text("txtNickName", remember);
            var btnStart = B.Button("btnStart", remember, "スタート");
            var btnChangeAccount = B.Button("btnChangeAccount", remember, "アカウント切り替え");

            var login = B.Panel("Login", group, false);
            login.AddComponent<InputFieldControl>();
            var inputUserID = B.Input("inputUserID", login.transform);
            // The third argument true is the one also used for newPW, confirmPW and the current
            // password, so it marks the password fields.
            var inputPassword = B.Input("inputPassword", login.transform, true);
            var showPassword = B.Button("showPassword", login.transform);
            // imageShow starts inactive and imageHide active, which matches the password being
            // masked at first. LoginScreen's ToggleShowPassword, bound below, receives both
            // images.
            var imageShow = B.Object<Image>("imageShow", showPassword.transform, false).gameObject;
            var imageHide = B.Object<Image>("imageHide", showPassword.transform).gameObject;
            var toggleRememberMe = B.Toggle("toggleRememberMe", login.transform, true, "ログイン情報を保存する");
            var btnLogin = B.Button("btnLogin", login.transform, "ログイン");
            var btnResetPassword = B.Button("btnResetPassword", login.transform, "パスワードをお忘れの方");
            var btnRegister = B.Button("btnRegister", login.transform, "新規登録");
            var facebook = B.Button("Facebook", login.transform, "Facebook");
            var google = B.Button("Google", login.transform, "Google");
            var twitter = B.Button("Twitter", login.transform, "Twitter");

            // The reset panel is placed in the same group as the login panel and is given that
            // panel, so ForgetPasswordScreen holds a reference back to the login form.
            var forget = ForgetPassword(group, login);
            // The update panel sits under the screen beside the group rather than inside it, so it
            // is not a child of the group.
            var update = UpdatePanel(screen.transform);

            var webview = B.Panel("Webview", screen.transform, false);
            var btnCloseWebView = B.Button("btnClose", webview.transform, "×");
            // The RawImage is added to the web view object itself and becomes LoginScreen's
            // WebRenderer.
            var webRenderer = B.Object<CanvasWebViewPrefab>("CanvasWebViewPrefab", webview.transform).gameObject.AddComponent<RawImage>();
            var webLoadImage = B.Panel("WebLoadImage", webview.transform, false);

            // The loading cover is the one object given to both StartScreen and LoginScreen, and
            // it starts active.
            var loading = B.Panel("loading", screen.transform);
            var version = B.Object<Text>("ShowVersionText", canvas);
            version.gameObject.AddComponent<ShowVersionText>();

            // StartScreen is added first; LoginScreen is added to the same object right after.
            B.Set(screen.AddComponent<StartScreen>(),
                "rememberMePanel", remember.gameObject, "notRememberMePanel", notRemember.gameObject, "loginPanel", login,
                "loading", loading, "updatePanel", update, "btnLogin", btnToLogin, "btnStart", btnStart,
                "btnChangeAccount", btnChangeAccount, "txtNickName", txtNickName, "txtapplicationVersion", version,
                "imgIcon", imgIcon, "titleBG", titleBG);
            var loginScreen = B.Set(screen.AddComponent<LoginScreen>(),
                "btnLogin", btnLogin, "btnResetPassword", btnResetPassword, "btnRegister", btnRegister,
                "Twitter", twitter, "Facebook", facebook, "Google", google, "WebviewObj", webview,
                "inputUserID", inputUserID, "inputPassword", inputPassword, "loading", loading,
                "toggleRememberMe", toggleRememberMe, "showPassword", showPassword, "imageShow", imageShow,
                "imageHide", imageHide, "resetPWPanel", forget, "groupImage", group.gameObject,
                "WebRenderer", webRenderer, "WebLoadImage", webLoadImage);
            // B.Listen binds by method name, so renaming ToggleShowPassword or CloseWebView in
            // LoginScreen means changing these strings too.
            B.Listen(showPassword, loginScreen, "ToggleShowPassword");
            B.Listen(btnCloseWebView, loginScreen, "CloseWebView");
        }

        /// <summary>The objects that keep themselves through scene loads; a second copy removes itself.</summary>
        static void Singletons()
        {
            var sound = B.Object<SoundManager>("SoundManager");
            // The position of each clip in this array is its index in musicClips, so reordering
            // the names changes which track each index plays.
            sound.musicClips = new[] { "BGM_Title", "BGM_Select", "BGM_Top", "BGM_Ride", "BGM_Home" }.Select(n => Resources.Load<AudioClip>("Sounds/" + n)).ToArray();
            // SE_TapOk is element 0, which is what SeType.TapOk = 0 points at; new effects must
            // keep the order of SeType.
            sound.effectClips = new[] { Resources.Load<AudioClip>("Sounds/SE_TapOk"), Resources.Load<AudioClip>("Sounds/SE_Quit") };
            sound.bicycleRunClips = new[] { Resources.Load<AudioClip>("Sounds/SE_BicycleRun") };
            // The voice mixer group and its mixer are created here in code rather than loaded from
            // the resources.
            sound.voiceAudioMixerGroup = new UnityEngine.Audio.AudioMixerGroup { audioMixer = new UnityEngine.Audio.AudioMixer() };
            sound.updateSound = B.Empty<UpdateSound>();
            B.Object<UIPopupManager>("PopupManager");
            B.Object<jp.co.galvivio.Application.RoomManagement.RoomManager>("RoomManager");
            B.Object<DownloadImageManager>("DownloadImageManager");
        }

        /// <summary>The password reset: e-mail, then the mail's token, then the new password twice.</summary>
        static GameObject ForgetPassword(Transform parent, GameObject loginPanel)
        {
            // The reset panel starts inactive inside the group and has its own InputFieldControl,
            // like the login panel does.
            var panel = B.Panel("ForgetPasswordScreen", parent, false);
            panel.AddComponent<InputFieldControl>();
            var getMail = B.Object<PW_Getmail>("PW_Getmail", panel.transform);
            B.Set(getMail, "inputMail", B.Input("inputMail", getMail.transform));
            // The token step starts hidden; ForgetPasswordScreen holds it as tokenPanel together
            // with getMail and getPassword to move through the steps.
            var tokenPanel = B.Object("Token", panel.transform, false);
            var inputToken = B.Input("inputToken", tokenPanel.transform);
            // PasswordTwice returns its object inactive, and it stays that way here until
            // ForgetPasswordScreen shows it.
            var getPassword = PasswordTwice(panel.transform);
            B.Set(panel.AddComponent<ForgetPasswordScreen>(),
                "getMail", getMail, "tokenPanel", tokenPanel, "inputToken", inputToken, "getPassword", getPassword,
                "btnNext", B.Button("btnNext", panel.transform, "次へ"), "btnBack", B.Button("btnBack", panel.transform, "戻る"),
                "loginPanel", loginPanel);
            return panel;
        }

        /// <summary>A new password and its confirmation, each with a show-password toggle (also the options' password change).</summary>
        public static PW_GetPassword PasswordTwice(Transform parent)
        {
            // The PW_GetPassword object is created inactive; ChangePassword switches it on, while
            // ForgetPassword leaves it off.
            var getPassword = B.Object<PW_GetPassword>("PW_GetPassword", parent, false);
            var newPW = B.Input("newPW", getPassword.transform, true);
            var confirmPW = B.Input("confirmPW", getPassword.transform, true);
            // RecoveryMail is an extra text on PW_GetPassword, made in both uses of this helper.
            B.Set(getPassword, "newPW", newPW, "confirmPW", confirmPW, "RecoveryMail", B.Text("RecoveryMail", getPassword.transform));
            ShowPasswordToggle("showNewPW", getPassword.transform, newPW);
            ShowPasswordToggle("showConfirmPW", getPassword.transform, confirmPW);
            return getPassword;
        }

        /// <summary>
        /// The options' password change (ChangePasswordScreen), inactive under parent, for the scene
        /// that holds the options: ScreenManager opens it.
        /// </summary>
        public static ChangePasswordScreen ChangePassword(Transform parent)
        {
            var panel = B.Panel("ChangePasswordScreen", parent, false);
            panel.AddComponent<InputFieldControl>();
            var current = B.Input("inputCurrentPassword", panel.transform, true);
            ShowPasswordToggle("showCurrentPassword", panel.transform, current);
            var newPassword = PasswordTwice(panel.transform);
            // Inside the change-password panel the new-password pair is always shown, so it is
            // activated right away; the panel itself stays hidden.
            newPassword.gameObject.SetActive(true);
            return B.Set(panel.AddComponent<ChangePasswordScreen>(), "inputCurrentPassword", current, "newPassword", newPassword,
                "btnChange", B.Button("btnChange", panel.transform, "変更"), "btnClose", B.Button("btnClose", panel.transform, "×"));
        }

        public static void ShowPasswordToggle(string name, Transform parent, InputField input)
        {
            // The toggle starts off, so the field starts masked; the ShowPassword component on the
            // toggle is tied to that single input.
            var toggle = B.Toggle(name, parent, false, "表示");
            B.Set(toggle.gameObject.AddComponent<ShowPassword>(), "toggleShowPassword", toggle, "inputPassword", input);
        }

        /// <summary>The update prompt (store or asset download) and the download progress.</summary>
        static UpdateScreen UpdatePanel(Transform parent)
        {
            var update = B.Object<UpdateScreen>("UpdateScreen", parent);
            // The prompt container starts hidden while the download panel starts active;
            // UpdateScreen gets both as GameObjects and the slider and texts from each.
            var container = B.Panel("container", update.transform, false).transform;
            var downloadPanel = B.Panel("downloadPanel", update.transform).transform;
            return B.Set(update, "container", container.gameObject, "downloadPanel", downloadPanel.gameObject,
                "txtTitle", B.Text("txtTitle", container), "txtContent", B.Text("txtContent", container),
                "btnUpdate", B.Button("btnUpdate", container, "アップデート"), "btnCancel", B.Button("btnCancel", container, "終了"),
                "progressSlider", B.Object<Slider>("progressSlider", downloadPanel), "txtProgress", B.Text("txtProgress", downloadPanel));
        }
    }
}
