// Stand-in for UniRx: the list of observers behind subjects, reactive properties and collections.
using System;
using System.Collections.Generic;

namespace UniRx
{
    /// <summary>The observers of one source. A subscription that is disposed, even during a notification, gets nothing more.</summary>
    internal sealed class ObserverList<T>
    {
        sealed class Entry : IDisposable
        {
            public IObserver<T> Observer;
            public ObserverList<T> Owner;

            public void Dispose()
            {
                var owner = Owner;
                if (owner == null) return;
                Owner = null;
                lock (owner.entries) owner.entries.Remove(this);
            }
        }

        readonly List<Entry> entries = new List<Entry>();

        public IDisposable Add(IObserver<T> observer)
        {
            if (observer == null) throw new ArgumentNullException(nameof(observer));
            var entry = new Entry { Observer = observer, Owner = this };
            lock (entries) entries.Add(entry);
            return entry;
        }

        Entry[] Snapshot()
        {
            lock (entries) return entries.ToArray();
        }

        public void OnNext(T value)
        {
            foreach (var e in Snapshot())
                if (e.Owner != null) e.Observer.OnNext(value);
        }

        /// <summary>Ends every subscription: each observer gets the error or the completion once, then the list is empty.</summary>
        public void Terminate(Exception error)
        {
            var all = Snapshot();
            lock (entries) entries.Clear();
            foreach (var e in all)
            {
                if (e.Owner == null) continue;
                e.Owner = null;
                if (error != null) e.Observer.OnError(error);
                else e.Observer.OnCompleted();
            }
        }
    }

    /// <summary>A subscription that holds nothing.</summary>
    internal sealed class EmptyDisposable : IDisposable
    {
        public static readonly EmptyDisposable Instance = new EmptyDisposable();
        public void Dispose() { }
    }

    /// <summary>An observer made of delegates; a missing onError rethrows, as UniRx does.</summary>
    internal sealed class ActionObserver<T> : IObserver<T>
    {
        readonly Action<T> onNext;
        readonly Action<Exception> onError;
        readonly Action onCompleted;
        bool stopped;

        public ActionObserver(Action<T> onNext, Action<Exception> onError, Action onCompleted)
        {
            this.onNext = onNext;
            this.onError = onError;
            this.onCompleted = onCompleted;
        }

        public void OnNext(T value)
        {
            if (!stopped) onNext?.Invoke(value);
        }

        public void OnError(Exception error)
        {
            if (stopped) return;
            stopped = true;
            if (onError == null) throw error;
            onError(error);
        }

        public void OnCompleted()
        {
            if (stopped) return;
            stopped = true;
            onCompleted?.Invoke();
        }
    }
}
