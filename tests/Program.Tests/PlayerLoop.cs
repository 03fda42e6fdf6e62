using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine.Host;
using Xunit;

namespace Program.Tests
{
    /// <summary>Runs the player (from TitleScene) on its own thread, so a test can act on its main thread.</summary>
    public static class PlayerLoop
    {
        /// <summary>Calls start on the player's main thread and returns what start's handlers report through
        /// done; fails after 20 seconds.</summary>
        public static T Run<T>(Action<TaskCompletionSource<T>> start)
        {
            Player.FreshData();
            Scenes.GameMain.Register();
            var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            var player = new Thread(() => Engine.Run(new StringReader("wait 60\nquit"))) { IsBackground = true };
            player.Start();
            try
            {
                Assert.True(SpinWait.SpinUntil(() => Engine.IsRunning, 10000), "the player did not start");
                Engine.Post(() =>
                {
                    try { start(done); }
                    catch (Exception e) { done.TrySetException(e); }
                });
                Assert.True(done.Task.Wait(TimeSpan.FromSeconds(20)), "timed out");
                return done.Task.Result;
            }
            finally
            {
                Engine.Post(UnityEngine.Application.Quit);
                player.Join(TimeSpan.FromSeconds(10));
            }
        }
    }
}
