// Stand-in for the Colyseus SDK (Colyseus.Schema): MapSchema and ArraySchema, the synchronised collections, with
// OnAdd, OnRemove and OnChange (an item, or something inside it, changed).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Colyseus.Schema
{
    /// <summary>What the decoder needs of a collection, whatever its item type.</summary>
    internal interface ISchemaCollection
    {
        System.Type ChildType { get; }
        bool Contains(string key);
        object Get(string key);
        void Put(string key, object value);
        void Delete(string key);
        void RaiseAdd(string key, object value);
        void RaiseRemove(string key, object value);
        void RaiseChange(string key, object value);
    }

    public class MapSchema<T> : ISchemaCollection, IEnumerable<KeyValuePair<string, T>>
    {
        readonly List<string> order = new List<string>();
        readonly Dictionary<string, T> items = new Dictionary<string, T>();

        public event Action<string, T> OnAdd;
        public event Action<string, T> OnRemove;
        public event Action<string, T> OnChange;

        public T this[string key]
        {
            get => items.TryGetValue(key, out var v) ? v : default;
            set { if (!items.ContainsKey(key)) order.Add(key); items[key] = value; }
        }

        public int Count => items.Count;
        public IEnumerable<string> Keys => order.ToList();
        public IEnumerable<T> Values => order.Select(k => items[k]).ToList();
        public bool ContainsKey(string key) => items.ContainsKey(key);
        public bool TryGetValue(string key, out T value) => items.TryGetValue(key, out value);

        public IEnumerator<KeyValuePair<string, T>> GetEnumerator() =>
            order.Select(k => new KeyValuePair<string, T>(k, items[k])).ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        System.Type ISchemaCollection.ChildType => typeof(T);
        bool ISchemaCollection.Contains(string key) => items.ContainsKey(key);
        object ISchemaCollection.Get(string key) => this[key];
        void ISchemaCollection.Put(string key, object value) => this[key] = (T)value;
        void ISchemaCollection.Delete(string key) { if (items.Remove(key)) order.Remove(key); }
        void ISchemaCollection.RaiseAdd(string key, object value) => OnAdd?.Invoke(key, (T)value);
        void ISchemaCollection.RaiseRemove(string key, object value) => OnRemove?.Invoke(key, (T)value);
        void ISchemaCollection.RaiseChange(string key, object value) => OnChange?.Invoke(key, (T)value);
    }

    public class ArraySchema<T> : ISchemaCollection, IEnumerable<T>
    {
        readonly List<T> items = new List<T>();

        public event Action<int, T> OnAdd;
        public event Action<int, T> OnRemove;
        public event Action<int, T> OnChange;

        public T this[int index]
        {
            get => index >= 0 && index < items.Count ? items[index] : default;
            set { if (index == items.Count) items.Add(value); else items[index] = value; }
        }

        public int Count => items.Count;

        public IEnumerator<T> GetEnumerator() => items.ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        System.Type ISchemaCollection.ChildType => typeof(T);
        bool ISchemaCollection.Contains(string key) => int.Parse(key) < items.Count;
        object ISchemaCollection.Get(string key) => this[int.Parse(key)];
        void ISchemaCollection.Put(string key, object value) => this[int.Parse(key)] = (T)value;
        void ISchemaCollection.Delete(string key) { var i = int.Parse(key); if (i < items.Count) items.RemoveAt(i); }
        void ISchemaCollection.RaiseAdd(string key, object value) => OnAdd?.Invoke(int.Parse(key), (T)value);
        void ISchemaCollection.RaiseRemove(string key, object value) => OnRemove?.Invoke(int.Parse(key), (T)value);
        void ISchemaCollection.RaiseChange(string key, object value) => OnChange?.Invoke(int.Parse(key), (T)value);
    }
}
