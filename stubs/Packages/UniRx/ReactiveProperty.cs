// Stand-in for UniRx: ReactiveProperty<T> with IReactiveProperty<T> and IReadOnlyReactiveProperty<T>.
using System;
using System.Collections.Generic;

namespace UniRx
{
    public interface IReadOnlyReactiveProperty<T> : IObservable<T>
    {
        T Value { get; }
    }

    public interface IReactiveProperty<T> : IReadOnlyReactiveProperty<T>
    {
        new T Value { get; set; }
    }

    /// <summary>
    /// A value that notifies its observers when it changes (by the default equality comparer). A new
    /// observer gets the current value at once. Dispose completes every observer.
    /// </summary>
    public class ReactiveProperty<T> : IReactiveProperty<T>, IDisposable
    {
        readonly ObserverList<T> observers = new ObserverList<T>();
        bool disposed;
        T value;

        public ReactiveProperty() : this(default(T)) { }

        public ReactiveProperty(T initialValue)
        {
            value = initialValue;
        }

        public T Value
        {
            get => value;
            set
            {
                if (EqualityComparer<T>.Default.Equals(this.value, value)) return;
                this.value = value;
                if (!disposed) observers.OnNext(value);
            }
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            if (observer == null) throw new ArgumentNullException(nameof(observer));
            if (disposed)
            {
                observer.OnCompleted();
                return EmptyDisposable.Instance;
            }
            var subscription = observers.Add(observer);
            observer.OnNext(value);
            return subscription;
        }

        public void Dispose()
        {
            if (disposed) return;
            disposed = true;
            observers.Terminate(null);
        }

        public override string ToString() => value == null ? "(null)" : value.ToString();
    }
}
