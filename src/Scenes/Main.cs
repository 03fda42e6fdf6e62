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
            Register();
            return Engine.Run(args);
        }

        /// <summary>
        /// The ride scene, under its name and its older name "Game", with its prefabs, once its builder builds (it
        /// may still be on the README's not-built list).
        /// </summary>
        static void RegisterRide()
        {
            var ride = typeof(GameMain).Assembly.GetType("Scenes.GameScene");
            if (ride == null)
            {
                return;
            }
            var build = (System.Action)System.Delegate.CreateDelegate(typeof(System.Action), ride.GetMethod("Build"));
            Engine.RegisterScene("GameScene", 4, build);
            Engine.RegisterScene("Game", 4, build);
            ride.GetMethod("Register").Invoke(null, null);
        }

        public static void Register()
        {
            Engine.RegisterScene("TitleScene", 0, TitleScene.Build);
            Popups.Register();
            RegisterRide();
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
