/*
 * Checks that SequenceRunner initializes every step at once, executes only the first, and executes
 * each later step only when the one before raises OnFinish, raising its own OnFinish after the
 * last. The test's Step class only logs its calls and finishes when the test calls Finish.
 */
using System;
using System.Collections.Generic;
using Xunit;

namespace Program.Tests
{
    public class SequenceRunnerTests
    {
        /// <summary>A step that finishes when the test says so.</summary>
        class Step : ISequence
        {
            readonly string name;
            readonly List<string> log;
            public Step(string name, List<string> log) { this.name = name; this.log = log; }
            public event Action OnFinish;
            public void Initialize() => log.Add("init " + name);
            public void Execute() => log.Add("run " + name);
            public void Finish() => OnFinish?.Invoke();
        }

        [Fact]
        public void RunsEachStepWhenTheOneBeforeHasFinished()
        {
            var log = new List<string>();
            var a = new Step("a", log);
            var b = new Step("b", log);
            var runner = new SequenceRunner(new ISequence[] { a, b });
            runner.OnFinish += () => log.Add("done");

            runner.Initialize();
            runner.Execute();
            log.Add("|");
            a.Finish();
            log.Add("|");
            b.Finish();

            // The "|" markers split the log at each Finish call, so b runs only after a finishes,
            // and "done" comes only after b.
            Assert.Equal(new[] { "init a", "init b", "run a", "|", "run b", "|", "done" }, log);
        }
    }
}
