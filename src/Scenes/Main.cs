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
        /// Registers a scene whose builder file may still be on the README's not-built list: the scene is there
        /// once its builder builds.
        /// </summary>
        static void RegisterBuilt(string scene, int buildIndex, string name = null)
        {
            var builder = typeof(GameMain).Assembly.GetType("Scenes." + scene);
            if (builder != null)
            {
                Engine.RegisterScene(name ?? scene, buildIndex, (System.Action)System.Delegate.CreateDelegate(typeof(System.Action), builder.GetMethod("Build")));
            }
        }

        /// <summary>
        /// The ride scene, under its name and its older name "Game", with its prefabs, once its builder builds.
        /// </summary>
        static void RegisterRide()
        {
            RegisterBuilt("GameScene", 4);
            RegisterBuilt("GameScene", 4, "Game");
            typeof(GameMain).Assembly.GetType("Scenes.GameScene")?.GetMethod("Register").Invoke(null, null);
        }

        public static void Register()
        {
            Engine.RegisterScene("TitleScene", 0, TitleScene.Build);
            Engine.RegisterScene("Register", 1, Scenes.Register.Build);
            Engine.RegisterScene("TopScene", 2, TopScene.Build);
            Popups.Register();
            RegisterBuilt("HomeScene", 3);
            RegisterRide();
            CharacterAssets.Register();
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
