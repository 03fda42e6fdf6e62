// Stand-in for UniTask v1 (namespace UniRx.Async): UniTask, UniTask<T>, their async method builders,
// the factory methods and the extensions the callers use, over the shared core in Core.cs.
using System;
using System.Collections;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using UniTaskStandIn;

namespace UniRx.Async
{
    public enum PlayerLoopTiming
    {
        Initialization = 0,
        EarlyUpdate = 1,
        FixedUpdate = 2,
        PreUpdate = 3,
        Update = 4,
        PreLateUpdate = 5,
        PostLateUpdate = 6,
    }

    [AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder))]
    public readonly struct UniTask
    {
        readonly Task task;
        internal UniTask(Task task) { this.task = task; }
        internal Task AsTaskCore() => task ?? Task.CompletedTask;

        public Awaiter GetAwaiter() => new Awaiter(AsTaskCore().GetAwaiter());

        public static UniTask CompletedTask => default;

        public static UniTask WaitUntil(Func<bool> predicate, PlayerLoopTiming timing = PlayerLoopTiming.Update, CancellationToken cancellationToken = default) =>
            new UniTask(Waits.Until(predicate, (int)timing, cancellationToken));

        public static UniTask Delay(TimeSpan delayTimeSpan, bool ignoreTimeScale = false, PlayerLoopTiming delayTiming = PlayerLoopTiming.Update, CancellationToken cancellationToken = default) =>
            new UniTask(Waits.Delay(delayTimeSpan, ignoreTimeScale, (int)delayTiming, cancellationToken));

        public static UniTask DelayFrame(int delayFrameCount, PlayerLoopTiming delayTiming = PlayerLoopTiming.Update, CancellationToken cancellationToken = default) =>
            new UniTask(Waits.DelayFrame(delayFrameCount, (int)delayTiming, cancellationToken));

        public static UniTask Yield(PlayerLoopTiming timing, CancellationToken cancellationToken) =>
            new UniTask(Waits.Yield((int)timing, cancellationToken));

        public static UniTask WhenAll(params UniTask[] tasks) => new UniTask(Task.WhenAll(tasks.Select(t => t.AsTaskCore())));

        /// <summary>Runs an async lambda without awaiting it; a fault is logged.</summary>
        public static void Void(Func<UniTask> asyncAction) => asyncAction().Forget();

        /// <summary>
        /// Continuations go through the Task awaiter, which resumes on the SynchronizationContext
        /// that was current at the await, whereas UniTask's own awaiter captures no context and
        /// resumes where the awaited work completes.
        /// </summary>
        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            readonly TaskAwaiter awaiter;
            internal Awaiter(TaskAwaiter awaiter) { this.awaiter = awaiter; }
            public bool IsCompleted => awaiter.IsCompleted;
            public void GetResult() => awaiter.GetResult();
            public void OnCompleted(Action continuation) => awaiter.OnCompleted(continuation);
            public void UnsafeOnCompleted(Action continuation) => awaiter.UnsafeOnCompleted(continuation);
        }
    }

    [AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder<>))]
    public readonly struct UniTask<T>
    {
        readonly Task<T> task;
        internal UniTask(Task<T> task) { this.task = task; }
        internal Task<T> AsTaskCore() => task ?? Task.FromResult(default(T));

        public Awaiter GetAwaiter() => new Awaiter(AsTaskCore().GetAwaiter());

        public static implicit operator UniTask(UniTask<T> task) => new UniTask(task.AsTaskCore());

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            readonly TaskAwaiter<T> awaiter;
            internal Awaiter(TaskAwaiter<T> awaiter) { this.awaiter = awaiter; }
            public bool IsCompleted => awaiter.IsCompleted;
            public T GetResult() => awaiter.GetResult();
            public void OnCompleted(Action continuation) => awaiter.OnCompleted(continuation);
            public void UnsafeOnCompleted(Action continuation) => awaiter.UnsafeOnCompleted(continuation);
        }
    }

    public struct AsyncUniTaskMethodBuilder
    {
        AsyncTaskMethodBuilder builder;
        public static AsyncUniTaskMethodBuilder Create() => new AsyncUniTaskMethodBuilder { builder = AsyncTaskMethodBuilder.Create() };
        public UniTask Task => new UniTask(builder.Task);
        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine => builder.Start(ref stateMachine);
        public void SetStateMachine(IAsyncStateMachine stateMachine) => builder.SetStateMachine(stateMachine);
        public void SetResult() => builder.SetResult();
        public void SetException(Exception exception) => builder.SetException(exception);
        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine => builder.AwaitOnCompleted(ref awaiter, ref stateMachine);
        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine => builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
    }

    public struct AsyncUniTaskMethodBuilder<T>
    {
        AsyncTaskMethodBuilder<T> builder;
        public static AsyncUniTaskMethodBuilder<T> Create() => new AsyncUniTaskMethodBuilder<T> { builder = AsyncTaskMethodBuilder<T>.Create() };
        public UniTask<T> Task => new UniTask<T>(builder.Task);
        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine => builder.Start(ref stateMachine);
        public void SetStateMachine(IAsyncStateMachine stateMachine) => builder.SetStateMachine(stateMachine);
        public void SetResult(T result) => builder.SetResult(result);
        public void SetException(Exception exception) => builder.SetException(exception);
        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine => builder.AwaitOnCompleted(ref awaiter, ref stateMachine);
        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine => builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
    }

    public static class UniTaskExtensions
    {
        /// <summary>Runs the task without awaiting it; a fault is logged with Debug.LogException.</summary>
        public static void Forget(this UniTask task) => Waits.Forget(task.AsTaskCore());
        public static void Forget<T>(this UniTask<T> task) => Waits.Forget(task.AsTaskCore());

        public static UniTask ContinueWith<T>(this UniTask<T> task, Action<T> continuationFunction) =>
            new UniTask(ContinueCore(task, continuationFunction));

        static async Task ContinueCore<T>(UniTask<T> task, Action<T> continuation) => continuation(await task);

        /// <summary>Throws TimeoutException if the task has not ended within the timeout.</summary>
        public static UniTask Timeout(this UniTask task, TimeSpan timeout) => new UniTask(Waits.Timeout(task.AsTaskCore(), timeout));
    }

    public static class UnityAsyncExtensions
    {
        /// <summary>Awaiting an IEnumerator runs it as an ownerless coroutine on the player loop.</summary>
        public static UniTask.Awaiter GetAwaiter(this IEnumerator enumerator) => new UniTask(Waits.Enumerator(enumerator)).GetAwaiter();

        public static UniTask.Awaiter GetAwaiter(this UnityEngine.Coroutine coroutine) => new UniTask(Waits.Coroutine(coroutine)).GetAwaiter();

        public static UniTask<UnityEngine.Networking.UnityWebRequest>.Awaiter GetAwaiter(this UnityEngine.Networking.UnityWebRequestAsyncOperation operation) =>
            new UniTask<UnityEngine.Networking.UnityWebRequest>(Waits.Operation(operation, () => operation.webRequest)).GetAwaiter();
    }
}
