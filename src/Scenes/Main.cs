using UnityEngine;
using UnityEngine.Host;
using Zenject;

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
            if (args.Length > 1 && args[0] == "example")
            {
                return Examples.Run(args[1], args[2..]);
            }

            Register();
            return Engine.Run(args);
        }

        public static void Register()
        {
            Engine.RegisterScene("TitleScene", 0, TitleScene.Build);
            Engine.RegisterScene("Register", 1, Scenes.Register.Build);
            Engine.RegisterScene("TopScene", 2, TopScene.Build);
            Popups.Register();
            Engine.RegisterScene("HomeScene", 3, HomeScene.Build);

            // The ride scene, under its name and its older name "Game", with its prefabs.
            Engine.RegisterScene("Game", 4, GameScene.Build);
            Engine.RegisterScene("GameScene", 4, GameScene.Build);
            GameScene.Register();
            CharacterAssets.Register();
            Engine.RegisterScene("LiveStreamScene", 5, LiveStreamScene.Build);

            Engine.RegisterPrefab(ProjectContext.ResourcePath, () =>
            {
                var go = new GameObject("ProjectContext");
                go.AddComponent<ProjectContext>();
                go.AddComponent<CommonInstaller>();
                go.AddComponent<ConfigDataInstaller>();
                go.AddComponent<MasterAssetLoaderInstaller>();
                go.AddComponent<RemoteResourceInstaller>();
                go.AddComponent<RepositoryInstaller>();
                go.AddComponent<UserRankInstaller>();
                return go;
            });
        }
    }
}
