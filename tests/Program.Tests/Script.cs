using System;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine.Host;
using UnityEngine.SceneManagement;

namespace Program.Tests
{
    /// <summary>
    /// Runs the program's start (Main's registrations, then the player from TitleScene) with a command script whose
    /// lines may be computed when the player's input reaches them: a Func line (a mailed token, say) is asked for
    /// once the lines before it have been read, and may wait for what it needs.
    /// </summary>
    public static class Script
    {
        public static string Run(params object[] lines) => RunFrom(null, lines);

        /// <summary>As Run, but the player goes on from TitleScene straight to the given scene.</summary>
        public static string RunFrom(string scene, params object[] lines)
        {
            Scenes.GameMain.Register();
            UnityEngine.Events.UnityAction<Scene, LoadSceneMode> jump = (loaded, mode) =>
            {
                if (loaded.name == "TitleScene") SceneManager.LoadScene(scene);
            };
            if (scene != null) SceneManager.sceneLoaded += jump;
            var output = new StringWriter();
            var previous = Console.Out;
            Console.SetOut(output);
            try
            {
                Engine.Run(new Lines(lines.Concat(new object[] { "quit" }).ToArray()));
            }
            finally
            {
                Console.SetOut(previous);
                SceneManager.sceneLoaded -= jump;
            }
            return output.ToString();
        }

        /// <summary>A line that waits (up to 20 s) for a value, then types it into the input at path.</summary>
        public static Func<string> Type(string path, Func<string> value) => () =>
        {
            string text = null;
            SpinWait.SpinUntil(() => (text = value()) != null, 20000);
            return $"type {path} {text}";
        };

        /// <summary>A line that waits (up to 20 s) until the active scene is the given one, does act there, and waits a moment.</summary>
        public static Func<string> When(string scene, Action act) => () =>
        {
            SpinWait.SpinUntil(() => Engine.IsRunning && SceneManager.GetActiveScene().name == scene, 20000);
            Engine.Post(act);
            return "wait 1";
        };

        sealed class Lines : TextReader
        {
            readonly object[] lines;
            int next;

            public Lines(object[] lines) { this.lines = lines; }

            public override string ReadLine()
            {
                if (next >= lines.Length) return null;
                var line = lines[next++];
                return line is Func<string> compute ? compute() : (string)line;
            }
        }
    }
}
