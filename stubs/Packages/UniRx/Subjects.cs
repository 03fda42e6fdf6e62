// Stand-in for UniRx: ISubject<T>, Subject<T> and AsyncSubject<T> (the awaitable that GetAwaiter returns).
using System;
using System.Runtime.CompilerServices;

namespace UniRx
{
    public interface ISubject<T> : IObserver<T>, IObservable<T>
    {
    }

    /// <summary>Hands each notification on to its current observers. After OnError or OnCompleted, a new observer gets that end at once.</summary>
    public sealed class Subject<T> : ISubject<T>, IDisposable
    {
        readonly ObserverList<T> observers = new ObserverList<T>();
        bool stopped;
        Exception error;

        public void OnNext(T value)
        {
            if (!stopped) observers.OnNext(value);
        }

        public void OnError(Exception error)
        {
            if (error == null) throw new ArgumentNullException(nameof(error));
            if (stopped) return;
            stopped = true;
            this.error = error;
            observers.Terminate(error);
        }

        public void OnCompleted()
        {
            if (stopped) return;
            stopped = true;
            observers.Terminate(null);
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            if (observer == null) throw new ArgumentNullException(nameof(observer));
            if (stopped)
            {
                if (error != null) observer.OnError(error);
                else observer.OnCompleted();
                return EmptyDisposable.Instance;
            }
            return observers.Add(observer);
        }

        /// <summary>
        /// Dispose here completes the current observers, and the subject then acts as a completed
        /// one. UniRx's Subject instead drops its observers without notifying them and throws
        /// ObjectDisposedException on later calls.
        /// </summary>
        public void Dispose() => OnCompleted();
    }

    /// <summary>
    /// Keeps the last value and hands it on when the source completes. It is its own awaiter:
    /// awaiting it gives that last value, or throws the source's error.
    /// </summary>
    public sealed class AsyncSubject<T> : ISubject<T>, INotifyCompletion
    {
        readonly ObserverList<T> observers = new ObserverList<T>();
        readonly object gate = new object();
        T lastValue;
        bool hasValue;
        bool stopped;
        Exception error;
        Action continuations;

        public bool IsCompleted
        {
            get { lock (gate) return stopped; }
        }

        public void OnNext(T value)
        {
            lock (gate)
            {
                if (stopped) return;
                lastValue = value;
                hasValue = true;
            }
        }

        public void OnError(Exception error)
        {
            if (error == null) throw new ArgumentNullException(nameof(error));
            Action run;
            lock (gate)
            {
                if (stopped) return;
                stopped = true;
                this.error = error;
                run = continuations;
                continuations = null;
            }
            observers.Terminate(error);
            run?.Invoke();
        }

        public void OnCompleted()
        {
            Action run;
            bool deliver;
            T value;
            lock (gate)
            {
                if (stopped) return;
                stopped = true;
                deliver = hasValue;
                value = lastValue;
                run = continuations;
                continuations = null;
            }
            if (deliver) observers.OnNext(value);
            observers.Terminate(null);
            run?.Invoke();
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            if (observer == null) throw new ArgumentNullException(nameof(observer));
            lock (gate)
            {
                if (!stopped) return observers.Add(observer);
            }
            if (error != null) observer.OnError(error);
            else
            {
                if (hasValue) observer.OnNext(lastValue);
                observer.OnCompleted();
            }
            return EmptyDisposable.Instance;
        }

        public AsyncSubject<T> GetAwaiter() => this;

        /// <summary>
        /// The continuation runs at once if the subject has already stopped; otherwise it runs on
        /// whichever thread ends the subject. Unlike UniRx's AsyncSubject, this stub does not post
        /// it back to the awaiting code's SynchronizationContext.
        /// </summary>
        public void OnCompleted(Action continuation)
        {
            lock (gate)
            {
                if (!stopped)
                {
                    continuations += continuation;
                    return;
                }
            }
            continuation();
        }

        public T GetResult()
        {
            lock (gate)
            {
                if (!stopped) throw new InvalidOperationException("The AsyncSubject has not completed yet.");
                if (error != null) ExceptionDispatchInfoThrow(error);
                if (!hasValue) throw new InvalidOperationException("The sequence completed without a value.");
                return lastValue;
            }
        }

        static void ExceptionDispatchInfoThrow(Exception e) =>
            System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e).Throw();
    }
}
