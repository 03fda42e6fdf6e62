/*
 * Builds the top scene in code: the scene context, camera and events, a canvas with the home and
 * livestream buttons, and the UpdateSound prompt. TopSceneManager receives the two buttons, and
 * UpdateSound receives its panels, slider and texts by field name.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Scenes
{
    /// <summary>
    /// TopScene: after login, the way on to the home scene or the livestream scene (TopSceneManager), and
    /// the prompt that downloads the music tracks the device lacks (UpdateSound).
    /// </summary>
    public static class TopScene
    {
        public static void Build()
        {
            Scenes.Build.Object<Zenject.SceneContext>("SceneContext");
            Scenes.Build.CameraAndEvents();
            var canvas = Scenes.Build.Canvas();

            var top = Scenes.Build.Object("TopScreen", canvas);
            var home = Refs.Button("btnHome", top.transform, "ホーム");
            var liveStream = Refs.Button("btnLiveStream", top.transform, "ライブ配信");

            var updateSound = Scenes.Build.Object<UpdateSound>("UpdateSound", canvas);
            var background = Scenes.Build.Object<Image>("imgBackGround", updateSound.transform);
            // The background image is made disabled, so it is hidden until UpdateSound enables it.
            background.enabled = false;
            // Both the prompt container and the download panel start inactive, so nothing of
            // UpdateSound shows until it opens one of them.
            var container = Scenes.Build.Object("container", updateSound.transform, false);
            Refs.Text("txtMessage", container.transform, "新しい音楽データがあります。ダウンロードしますか？");
            var update = Refs.Button("btnUpdate", container.transform, "ダウンロード");
            var download = Scenes.Build.Object("downloadPanel", updateSound.transform, false);
            Refs.Set(updateSound, "container", container);
            Refs.Set(updateSound, "downloadPanel", download);
            Refs.Set(updateSound, "progressSlider", Scenes.Build.Object<Slider>("progressSlider", download.transform));
            Refs.Set(updateSound, "txtProgress", Refs.Text("txtProgress", download.transform, "0%"));
            Refs.Set(updateSound, "imgBackGround", background);
            // btnUpdate is a public field assigned directly, while the other fields go through
            // Refs.Set.
            updateSound.btnUpdate = update;

            var manager = Scenes.Build.Object<TopSceneManager>("TopSceneManager");
            // VimeoSettings is added to the manager's own object and then stored in the manager's
            // vimeoSettings field.
            Refs.Set(manager, "vimeoSettings", manager.gameObject.AddComponent<Vimeo.VimeoSettings>());
            Refs.Set(manager, "btnHome", home);
            Refs.Set(manager, "btnLiveStream", liveStream);
        }
    }
}
