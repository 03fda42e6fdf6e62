using UnityEngine;

namespace Scenes
{
    /// <summary>TitleScene (build index 0): the title screen with login, the update check and the password reset.</summary>
    public static class TitleScene
    {
        public static void Build()
        {
            Scenes.Build.Object<Zenject.SceneContext>("SceneContext");
            Scenes.Build.CameraAndEvents();
            var canvas = Scenes.Build.Canvas();
            var forget = Scenes.Build.Object("ForgetPasswordScreen", canvas, false);
            Scenes.Build.Object<PW_Getmail>("PW_Getmail", forget.transform);
            Scenes.Build.Object<PW_GetPassword>("PW_GetPassword", forget.transform);
        }
    }
}
