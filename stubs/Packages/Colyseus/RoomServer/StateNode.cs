// Stand-in for the game's Colyseus room server: the server side of a room's state, a tree of objects, maps and
// arrays whose every change is recorded as a state change for the clients.
using System;
using System.Collections.Generic;
using System.Linq;
using Colyseus.Schema;
using Newtonsoft.Json.Linq;

namespace Colyseus.Server
{
    /// <summary>
    /// Keeps a tree of objects, maps and arrays with keys in insertion order, and logs each change
    /// as a StateOp on the topmost node it hangs under. Set and Remove record 's', 'a' or 'r' with
    /// the path of names found by walking parent links; unchanged values, and nodes whose topmost
    /// node has no log, record nothing. SnapshotOps lists the top-level fields, expanding maps and
    /// arrays one level as adds.
    /// </summary>
    internal sealed class StateNode
    {
        enum NodeKind { Object, Map, Array }

        readonly NodeKind kind;
        readonly List<string> keys = new List<string>();
        readonly Dictionary<string, object> values = new Dictionary<string, object>();
        StateNode parent;
        string name;
        List<StateOp> log;

        StateNode(NodeKind kind) { this.kind = kind; }

        public static StateNode Object() => new StateNode(NodeKind.Object);
        public static StateNode Map() => new StateNode(NodeKind.Map);
        public static StateNode Array() => new StateNode(NodeKind.Array);
        internal static StateNode Root(List<StateOp> log) => new StateNode(NodeKind.Object) { log = log };

        public object this[string key] => values.TryGetValue(key, out var v) ? v : null;
        public StateNode Node(string key) => this[key] as StateNode;
        public string Text(string key) => this[key]?.ToString();
        public double Number(string key) => this[key] is IConvertible c && !(this[key] is string) ? Convert.ToDouble(c) : 0;
        public bool Has(string key) => values.ContainsKey(key);
        public int Count => keys.Count;
        public IReadOnlyList<string> Keys => keys.ToList();
        public IEnumerable<StateNode> Items => keys.Select(k => values[k]).OfType<StateNode>().ToList();

        /// <summary>Sets a field (object) or adds or replaces an item (map, array). An unchanged value records nothing.</summary>
        public StateNode Set(string key, object value)
        {
            var had = values.TryGetValue(key, out var old);
            if (had && Same(old, value)) return this;
            if (old is StateNode oldNode) oldNode.parent = null;
            if (value is StateNode node) { node.parent = this; node.name = key; }
            values[key] = value;
            if (!had) keys.Add(key);
            Record(kind == NodeKind.Object ? 's' : 'a', key, ToJson(value));
            return this;
        }

        public void Remove(string key)
        {
            if (!values.TryGetValue(key, out var old)) return;
            if (old is StateNode oldNode) oldNode.parent = null;
            values.Remove(key);
            keys.Remove(key);
            Record('r', key, null);
        }

        /// <summary>Appends an item to an array.</summary>
        public void Push(object value) => Set(keys.Count.ToString(), value);

        /// <summary>A detached deep copy.</summary>
        public StateNode Clone()
        {
            var copy = new StateNode(kind);
            foreach (var key in keys) copy.Set(key, values[key] is StateNode n ? n.Clone() : values[key]);
            return copy;
        }

        public JObject ToJson() => new JObject(keys.Select(k => new JProperty(k, ToJson(values[k]))));

        static JToken ToJson(object value) =>
            value is StateNode node ? node.ToJson() : value == null ? JValue.CreateNull() : JToken.FromObject(value);

        static bool Same(object a, object b)
        {
            if (a is StateNode || b is StateNode) return ReferenceEquals(a, b);
            if (a is IConvertible && b is IConvertible && !(a is string) && !(b is string) && !(a is bool) && !(b is bool))
                return Math.Abs(Convert.ToDouble(a) - Convert.ToDouble(b)) < 1e-9;
            return Equals(a, b);
        }

        void Record(char op, string key, JToken value)
        {
            var path = new List<string>();
            var node = this;
            while (node.parent != null)
            {
                path.Insert(0, node.name);
                node = node.parent;
            }
            node.log?.Add(new StateOp { Path = path.ToArray(), Kind = op, Key = key, Value = value });
        }

        /// <summary>The whole state as changes for a client that just joined: its fields, and each item of its
        /// maps and arrays as an add.</summary>
        internal List<StateOp> SnapshotOps()
        {
            var ops = new List<StateOp>();
            foreach (var key in keys)
            {
                if (values[key] is StateNode n && n.kind != NodeKind.Object)
                    foreach (var item in n.keys)
                        ops.Add(new StateOp { Path = new[] { key }, Kind = 'a', Key = item, Value = ToJson(n.values[item]) });
                else
                    ops.Add(new StateOp { Path = new string[0], Kind = 's', Key = key, Value = ToJson(values[key]) });
            }
            return ops;
        }
    }
}
