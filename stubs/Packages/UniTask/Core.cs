// Stand-in for UniTask (UniRx.Async, v1, and Cysharp.Threading.Tasks, v2): the core both namespaces share.
// A UniTask wraps a System.Threading.Tasks.Task; awaiting it on the main thread resumes through the engine's
// SynchronizationContext. Frame-based waits are steps run by the engine's per-frame events.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Host;
using Debug = UnityEngine.Debug;

namespace UniTaskStandIn
{
    /// <summary>Runs steps on the player loop: each step is called once a tick of its phase until it returns false.</summary>
    internal static class PlayerLoop
    {
        // Phases: 0 before the scripts' Update (Initialization .. Update), 1 after Update (PreLateUpdate),
        // 2 after LateUpdate (PostLateUpdate).
        static readonly ConcurrentQueue<(int phase, Func<bool> step)> added = new ConcurrentQueue<(int, Func<bool>)>();
        static readonly List<Func<bool>>[] lists = { new List<Func<bool>>(), new List<Func<bool>>(), new List<Func<bool>>() };
        // Without a running player (code called outside Engine.Run) steps are polled by a timer at the frame rate.
        static readonly List<Func<bool>> detached = new List<Func<bool>>();
        static Timer timer;

        static PlayerLoop()
        {
            Engine.BeforeUpdate += () => Tick(0);
            Engine.AfterUpdate += () => Tick(1);
            Engine.AfterLateUpdate += () => Tick(2);
            Engine.Resetting += () =>
            {
                while (added.TryDequeue(out _)) { }
                foreach (var list in lists) list.Clear();
            };
        }

        internal static void Add(int phase, Func<bool> step)
        {
            if (Engine.IsRunning)
            {
                added.Enqueue((phase, step));
                return;
            }
            lock (detached)
            {
                detached.Add(step);
                timer ??= new Timer(_ => TickDetached(), null, 0, 1000 / Engine.FrameRate);
            }
        }

        static void Tick(int phase)
        {
            while (added.TryDequeue(out var item)) lists[item.phase].Add(item.step);
            Run(lists[phase]);
        }

        static void TickDetached()
        {
            lock (detached)
            {
                Run(detached);
                if (detached.Count > 0) return;
                timer?.Dispose(); // a tick queued before the timer was disposed may still come
                timer = null;
            }
        }

        static void Run(List<Func<bool>> list)
        {
            var count = list.Count;
            for (var i = 0; i < count; i++)
            {
                bool keep;
                try { keep = list[i](); }
                catch (Exception e) { Debug.LogException(e); keep = false; }
                if (!keep) list[i] = null;
            }
            list.RemoveAll(s => s == null);
        }
    }

    internal static class Waits
    {
        internal static int Phase(int timing) => timing <= 4 ? 0 : timing == 5 ? 1 : 2;

        /// <summary>Completes at the first tick of the phase where <paramref name="done"/> is true; cancels at a tick after the token is cancelled.</summary>
        internal static Task Until(Func<bool> done, int timing, CancellationToken ct)
        {
            if (ct.IsCancellationRequested) return Task.FromCanceled(ct);
            var source = new TaskCompletionSource<bool>();
            PlayerLoop.Add(Phase(timing), () =>
            {
                if (ct.IsCancellationRequested) { source.TrySetCanceled(ct); return false; }
                try
                {
                    if (!done()) return true;
                    source.TrySetResult(true);
                }
                catch (Exception e) { source.TrySetException(e); }
                return false;
            });
            return source.Task;
        }

        internal static Task Delay(TimeSpan delay, bool ignoreTimeScale, int timing, CancellationToken ct)
        {
            if (!ignoreTimeScale && Engine.IsRunning)
            {
                var start = Time.time;
                var seconds = (float)delay.TotalSeconds;
                return Until(() => Time.time - start >= seconds, timing, ct);
            }
            var clock = Stopwatch.StartNew();
            return Until(() => clock.Elapsed >= delay, timing, ct);
        }

        internal static Task DelayFrame(int frames, int timing, CancellationToken ct)
        {
            var until = Time.frameCount + frames;
            return Until(() => Time.frameCount >= until, timing, ct);
        }

        internal static Task Yield(int timing, CancellationToken ct) => Until(() => true, timing, ct);

        internal static Task Coroutine(UnityEngine.Coroutine routine) =>
            routine == null ? Task.CompletedTask : Until(() => routine.done, 4, default);

        /// <summary>Runs an IEnumerator as a coroutine without an owner, a step a frame on the player loop (the first at
        /// once on the main thread): null waits a frame, nested enumerators run inside it, WaitForSeconds, Coroutine and
        /// AsyncOperation wait until done. An exception it throws faults the task.</summary>
        internal static Task Enumerator(IEnumerator routine)
        {
            if (routine == null) return Task.CompletedTask;
            var source = new TaskCompletionSource<bool>();
            var stack = new Stack<IEnumerator>();
            stack.Push(routine);
            Func<bool> waitFor = null;
            bool Step()
            {
                try
                {
                    if (waitFor != null)
                    {
                        if (!waitFor()) return true;
                        waitFor = null;
                    }
                    while (true)
                    {
                        var top = stack.Peek();
                        if (!top.MoveNext())
                        {
                            stack.Pop();
                            if (stack.Count > 0) continue;
                            source.TrySetResult(true);
                            return false;
                        }
                        switch (top.Current)
                        {
                            case WaitForSeconds wait:
                                var until = Time.time + wait.seconds;
                                waitFor = () => Time.time >= until;
                                return true;
                            case UnityEngine.Coroutine coroutine:
                                if (coroutine.done) continue;
                                waitFor = () => coroutine.done;
                                return true;
                            case AsyncOperation operation:
                                if (operation.isDone) continue;
                                waitFor = () => operation.isDone;
                                return true;
                            case IEnumerator nested:
                                stack.Push(nested);
                                continue;
                            default:
                                return true;
                        }
                    }
                }
                catch (Exception e)
                {
                    source.TrySetException(e);
                    return false;
                }
            }
            if (!Engine.IsMainThread || Step()) PlayerLoop.Add(0, Step);
            return source.Task;
        }

        /// <summary>For awaiting an AsyncOperation (a web request's operation, say) with the result it yields.</summary>
        internal static async Task<T> Operation<T>(AsyncOperation operation, Func<T> result)
        {
            if (!operation.isDone) await Until(() => operation.isDone, 4, default).ConfigureAwait(false);
            return result();
        }

        internal static async Task Timeout(Task task, TimeSpan timeout)
        {
            using (var cancel = new CancellationTokenSource())
            {
                var winner = await Task.WhenAny(task, Delay(timeout, false, 4, cancel.Token)).ConfigureAwait(false);
                if (winner != task) throw new TimeoutException("Exceed Timeout:" + timeout);
                cancel.Cancel();
            }
            await task.ConfigureAwait(false);
        }

        /// <summary>Forget: a fault is logged with Debug.LogException when the task ends; a cancellation is not.</summary>
        internal static void Forget(Task task)
        {
            if (task == null) return;
            task.ContinueWith(t => Log(t.Exception), CancellationToken.None,
                TaskContinuationOptions.OnlyOnFaulted | TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default);
        }

        internal static void Log(Exception e)
        {
            if (e is AggregateException aggregate)
            {
                foreach (var inner in aggregate.Flatten().InnerExceptions) Log(inner);
                return;
            }
            if (e is OperationCanceledException) return;
            Debug.LogException(e);
        }
    }
}
