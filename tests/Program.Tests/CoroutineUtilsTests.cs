/*
 * Drives three CoroutineUtils timers inside one second of a UiScene run. A 0.3 s total-time
 * coroutine ticks three times and then reports done. A repeating 0.05 s timer counts ticks. A 0.5
 * s one-shot stops the repeater and records the count at that moment.
 */
using System.Collections.Generic;
using Xunit;

namespace Program.Tests
{
    public class CoroutineUtilsTests
    {
        [Fact]
        public void TimersTickInOrderAndStopWhenAsked()
        {
            Player.FreshData();
            var log = new List<string>();
            var repeats = 0;
            var afterStop = 0;

            UiScene.Run(() =>
            {
                Scenes.Build.Object<Probe>("Probe").Begin = _ =>
                {
                    CoroutineUtils.CreateCoroutineByTotalTime(0.3f, 3, () => log.Add("done"), tick => log.Add("tick " + tick));
                    var repeat = CoroutineUtils.CreateCoroutineRepeat(0.05f, tick => repeats = tick);
                    CoroutineUtils.CreateCoroutine(0.5f, () =>
                    {
                        repeat.Stop();
                        afterStop = repeats;
                    });
                };
            }, "wait 1");

            Assert.Equal(new[] { "tick 1", "tick 2", "tick 3", "done" }, log);
            // By 0.5 s the repeater has ticked at least three times. The count equalling afterStop
            // shows that no tick arrived after Stop.
            Assert.True(afterStop >= 3);
            Assert.Equal(afterStop, repeats);
        }
    }
}
