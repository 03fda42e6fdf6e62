// Stand-in for UniRx: ReactiveCollection<T>, its interfaces and CollectionAddEvent<T>.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace UniRx
{
    public struct CollectionAddEvent<T> : IEquatable<CollectionAddEvent<T>>
    {
        public int Index { get; }
        public T Value { get; }

        public CollectionAddEvent(int index, T value)
        {
            Index = index;
            Value = value;
        }

        public bool Equals(CollectionAddEvent<T> other) => Index == other.Index && EqualityComparer<T>.Default.Equals(Value, other.Value);
        public override bool Equals(object obj) => obj is CollectionAddEvent<T> other && Equals(other);
        public override int GetHashCode() => Index.GetHashCode() ^ EqualityComparer<T>.Default.GetHashCode(Value);
        public override string ToString() => $"Index:{Index} Value:{Value}";
    }

    public interface IReadOnlyReactiveCollection<T> : IEnumerable<T>
    {
        int Count { get; }
        T this[int index] { get; }
        IObservable<CollectionAddEvent<T>> ObserveAdd();
    }

    public interface IReactiveCollection<T> : IList<T>, IReadOnlyReactiveCollection<T>
    {
        new int Count { get; }
        new T this[int index] { get; set; }
    }

    /// <summary>A list that tells its observers of each item added (Add or Insert), with the item's index.</summary>
    public class ReactiveCollection<T> : Collection<T>, IReactiveCollection<T>
    {
        Subject<CollectionAddEvent<T>> added;

        public ReactiveCollection() { }

        public ReactiveCollection(IEnumerable<T> items)
        {
            if (items == null) throw new ArgumentNullException(nameof(items));
            foreach (var item in items) Items.Add(item);
        }

        /// <summary>
        /// Only adds are observed in this stub. RemoveItem, SetItem and ClearItems are not
        /// overridden, so they notify nothing. UniRx's ReactiveCollection also offers
        /// ObserveRemove, ObserveReplace, ObserveReset and ObserveCountChanged, and it can be
        /// disposed.
        /// </summary>
        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            added?.OnNext(new CollectionAddEvent<T>(index, item));
        }

        public IObservable<CollectionAddEvent<T>> ObserveAdd() => added ??= new Subject<CollectionAddEvent<T>>();
    }
}
