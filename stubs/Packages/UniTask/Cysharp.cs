// Stand-in for UniTask v2 (namespace Cysharp.Threading.Tasks): UniTask, UniTask<T>, UniTaskVoid, their async
// method builders, UniTaskCompletionSource and the members the callers use, over the shared core in Core.cs.
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using UniTaskStandIn;

namespace Cysharp.Threading.Tasks
{
    /// <summary>
    /// Only these seven timings, numbered 0 to 6; UniTask v2 also has a Last timing after each of
    /// them, so the same names carry other numbers there.
    /// </summary>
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

    /// <summary>
    /// Backed by a Task, so the same UniTask can be awaited any number of times, whereas UniTask v2
    /// allows only one await per task.
    /// </summary>
    [AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder))]
    public readonly struct UniTask
    {
        readonly Task task;
        internal UniTask(Task task) { this.task = task; }
        internal Task AsTaskCore() => task ?? Task.CompletedTask;

        public Awaiter GetAwaiter() => new Awaiter(AsTaskCore().GetAwaiter());

        public static UniTask WaitUntil(Func<bool> predicate, PlayerLoopTiming timing = PlayerLoopTiming.Update, CancellationToken cancellationToken = default) =>
            new UniTask(Waits.Until(predicate, (int)timing, cancellationToken));

        /// <summary>Runs an async lambda without awaiting it; a fault is logged.</summary>
        public static void Void(Func<UniTaskVoid> asyncAction) => asyncAction().Forget();

        /// <summary>
        /// Continuations go through the Task awaiter, which resumes on the SynchronizationContext
        /// that was current at the await, whereas UniTask v2's awaiter captures no context and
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

    /// <summary>The result of an async method that is started and not awaited; its fault is logged.</summary>
    [AsyncMethodBuilder(typeof(AsyncUniTaskVoidMethodBuilder))]
    public readonly struct UniTaskVoid
    {
        public void Forget() { }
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

    /// <summary>Builds an async UniTaskVoid method: nobody awaits it, so an exception it ends with is logged.</summary>
    public struct AsyncUniTaskVoidMethodBuilder
    {
        AsyncTaskMethodBuilder builder;
        public static AsyncUniTaskVoidMethodBuilder Create() => new AsyncUniTaskVoidMethodBuilder { builder = AsyncTaskMethodBuilder.Create() };
        public UniTaskVoid Task => default;
        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine => builder.Start(ref stateMachine);
        public void SetStateMachine(IAsyncStateMachine stateMachine) => builder.SetStateMachine(stateMachine);
        public void SetResult() => builder.SetResult();
        public void SetException(Exception exception)
        {
            Waits.Log(exception);
            builder.SetResult();
        }
        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine => builder.AwaitOnCompleted(ref awaiter, ref stateMachine);
        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine => builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
    }

    public class UniTaskCompletionSource
    {
        readonly TaskCompletionSource<bool> source = new TaskCompletionSource<bool>();
        public UniTask Task => new UniTask(source.Task);
        public bool TrySetResult() => source.TrySetResult(true);
        public bool TrySetException(Exception exception) => source.TrySetException(exception);
    }

    public static class UniTaskExtensions
    {
        /// <summary>Runs the task without awaiting it; a fault is logged with Debug.LogException.</summary>
        public static void Forget(this UniTask task) => Waits.Forget(task.AsTaskCore());
    }

    public static class UnityAsyncExtensions
    {
        /// <summary>Awaiting a web request gives it once it succeeded; any other result throws UnityWebRequestException.</summary>
        public static UniTask<UnityEngine.Networking.UnityWebRequest>.Awaiter GetAwaiter(this UnityEngine.Networking.UnityWebRequestAsyncOperation operation) =>
            new UniTask<UnityEngine.Networking.UnityWebRequest>(Waits.Operation(operation, () =>
                operation.webRequest.result == UnityEngine.Networking.UnityWebRequest.Result.Success
                    ? operation.webRequest : throw new UnityWebRequestException(operation.webRequest))).GetAwaiter();
    }

    /// <summary>A web request that ended in an error, with its error, response code and text.</summary>
    public class UnityWebRequestException : Exception
    {
        public UnityWebRequestException(UnityEngine.Networking.UnityWebRequest request)
            : base(request.error + (string.IsNullOrEmpty(request.downloadHandler?.text) ? "" : Environment.NewLine + request.downloadHandler.text))
        {
            Error = request.error;
            ResponseCode = request.responseCode;
            Text = request.downloadHandler?.text;
        }

        public string Error { get; }
        public long ResponseCode { get; }
        public string Text { get; }
    }
}
