// Stand-in for UniRx: Subscribe(Action<T>) on System.IObservable<T>, and GetAwaiter, so that an observable can be awaited.
using System;

namespace UniRx
{
    public static class ObservableExtensions
    {
        /// <summary>Subscribes with a handler for each value; an error is rethrown, as UniRx does.</summary>
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext)
        {
            if (source == null) throw new ArgumentNullException(nameof(source));
            if (onNext == null) throw new ArgumentNullException(nameof(onNext));
            return source.Subscribe(new ActionObserver<T>(onNext, null, null));
        }
    }

    public static partial class Observable
    {
        /// <summary>Subscribes now and gives an awaitable that ends with the source's last value (or its error).</summary>
        public static AsyncSubject<T> GetAwaiter<T>(this IObservable<T> source)
        {
            if (source == null) throw new ArgumentNullException(nameof(source));
            var subject = new AsyncSubject<T>();
            source.Subscribe(subject);
            return subject;
        }
    }
}
