using UnityEngine.Host;

namespace Scenes
{
    /// <summary>
    /// The program's start: registers each scene's builder (by name and build index) and the prefabs that code
    /// loads by path, then runs the player from TitleScene. Commands come from standard input or from the script
    /// file named on the command line.
    /// </summary>
    public static class GameMain
    {
        public static int Main(string[] args)
        {
            Register();
            return Engine.Run(args);
        }

        public static void Register()
        {
            Engine.RegisterScene("TitleScene", 0, TitleScene.Build);
            Popups.Register();
        }
    }
}
