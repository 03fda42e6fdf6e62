// Stand-in for UnityEngine.SceneManagement: scenes are made by the builders registered with the host.
using System;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.Host;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene : IEquatable<Scene>
    {
        readonly SceneData data;
        internal Scene(SceneData data) { this.data = data; }
        public string name => data?.Name;
        public int buildIndex => data?.BuildIndex ?? -1;
        public int handle => data?.Id ?? 0;
        public bool isLoaded => data != null;
        public bool IsValid() => data != null;
        public int rootCount => data?.Roots.Count ?? 0;
        public GameObject[] GetRootGameObjects() => data?.Roots.Where(g => !g.destroyed).ToArray() ?? new GameObject[0];
        public static bool operator ==(Scene a, Scene b) => a.data == b.data;
        public static bool operator !=(Scene a, Scene b) => a.data != b.data;
        public bool Equals(Scene o) => data == o.data;
        public override bool Equals(object o) => o is Scene s && Equals(s);
        public override int GetHashCode() => data?.Id ?? 0;
    }

    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        /// <summary>
        /// Always 1 here; Unity counts all loaded scenes.
        /// </summary>
        public static int sceneCount => 1;
        public static int sceneCountInBuildSettings => Engine.SceneCountInBuild;
        public static Scene GetActiveScene() => Engine.ActiveScene.Handle;
        public static Scene GetSceneAt(int index) => Engine.ActiveScene.Handle;
        public static Scene GetSceneByName(string name) => Engine.ActiveScene.Name == name ? Engine.ActiveScene.Handle : default;
        public static bool SetActiveScene(Scene scene) => scene == GetActiveScene();

        public static void LoadScene(string sceneName) => Engine.RequestLoad(sceneName, -1, null);
        /// <summary>
        /// The mode is ignored, so an additive load replaces the scene here just as Single does;
        /// Unity keeps the scenes already loaded.
        /// </summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode) => Engine.RequestLoad(sceneName, -1, null);
        public static void LoadScene(int sceneBuildIndex) => Engine.RequestLoad(null, sceneBuildIndex, null);
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) => Engine.RequestLoad(null, sceneBuildIndex, null);
        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            Engine.RequestLoad(sceneName, -1, op);
            return op;
        }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            var op = new AsyncOperation();
            Engine.RequestLoad(null, sceneBuildIndex, op);
            return op;
        }
        /// <summary>
        /// Completes at once without unloading anything here, unlike Unity.
        /// </summary>
        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation();
            op.Complete();
            return op;
        }

        internal static void RaiseLoaded(Scene scene)
        {
            sceneLoaded?.Invoke(scene, LoadSceneMode.Single);
            activeSceneChanged?.Invoke(default, scene);
        }
    }
}
