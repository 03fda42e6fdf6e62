using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Program.Tests
{
    /// <summary>Runs the program's own start with a command script, as a user would, and returns what it printed.</summary>
    public static class Player
    {
        public static string Run(params string[] commands) => RunWith(new string[0], commands);

        /// <summary>The same, with the start's arguments before the script (<c>example ApiExample</c>).</summary>
        public static string RunWith(string[] args, params string[] commands)
        {
            var script = Path.GetTempFileName();
            File.WriteAllLines(script, commands);
            var output = new StringWriter();
            var previous = Console.Out;
            Console.SetOut(output);
            try
            {
                Scenes.GameMain.Main([.. args, script]);
            }
            finally
            {
                Console.SetOut(previous);
                File.Delete(script);
            }
            return output.ToString();
        }

        /// <summary>A fresh persistentDataPath, as on a first launch, and the loaded character assets forgotten: a
        /// new process would load them again, while runs in one test process share them.</summary>
        public static string FreshData()
        {
            typeof(AssetModels).GetField("instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
            var dir = Path.Combine(Path.GetTempPath(), "program-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            Environment.SetEnvironmentVariable("PROGRAM_DATA", dir);
            return dir;
        }
    }
}
