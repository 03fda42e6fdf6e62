// Stand-in for the SimpleJSON library: the node tree that CameraConfig reads and writes. Parsing hands on to
// System.Text.Json; the nodes, their casts and their text are written here.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.Json;
using UnityEngine;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string json)
        {
            using (var document = JsonDocument.Parse(json))
            {
                return JSONNode.From(document.RootElement);
            }
        }
    }

    public abstract class JSONNode : IEnumerable<KeyValuePair<string, JSONNode>>
    {
        public virtual JSONNode this[string key] { get => null; set { } }
        public virtual JSONNode this[int index] { get => null; set { } }
        public virtual string Value => "";
        public virtual void Add(JSONNode node) { }
        public virtual IEnumerator<KeyValuePair<string, JSONNode>> GetEnumerator() { yield break; }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
        internal abstract void Write(StringBuilder text);

        public override string ToString()
        {
            var text = new StringBuilder();
            Write(text);
            return text.ToString();
        }

        internal static JSONNode From(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    var obj = new JSONObject();
                    foreach (var property in element.EnumerateObject()) obj[property.Name] = From(property.Value);
                    return obj;
                case JsonValueKind.Array:
                    var array = new JSONArray();
                    foreach (var item in element.EnumerateArray()) array.Add(From(item));
                    return array;
                case JsonValueKind.String: return new JSONString(element.GetString());
                case JsonValueKind.Number: return new JSONNumber(element.GetDouble());
                case JsonValueKind.True: return new JSONBool(true);
                case JsonValueKind.False: return new JSONBool(false);
                default: return new JSONNull();
            }
        }

        internal static void Quote(StringBuilder text, string value) => text.Append(JsonSerializer.Serialize(value));

        public static implicit operator JSONNode(string value) => value == null ? (JSONNode)new JSONNull() : new JSONString(value);
        public static implicit operator JSONNode(float value) => new JSONNumber(value);
        public static implicit operator JSONNode(Vector3 value)
        {
            var array = new JSONArray();
            array.Add(value.x);
            array.Add(value.y);
            array.Add(value.z);
            return array;
        }
        public static implicit operator string(JSONNode node) => node?.Value;
        public static implicit operator float(JSONNode node) =>
            node == null ? 0 : float.TryParse(node.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out var value) ? value : 0;

        public static bool operator ==(JSONNode a, object b)
        {
            if (ReferenceEquals(a, b)) return true;
            bool aNull = a is null || a is JSONNull, bNull = b is null || b is JSONNull;
            if (aNull || bNull) return aNull && bNull;
            return b is string text ? a.Value == text : a.Equals(b);
        }
        public static bool operator !=(JSONNode a, object b) => !(a == b);
        public override bool Equals(object obj) => ReferenceEquals(this, obj);
        public override int GetHashCode() => base.GetHashCode();
    }

    public class JSONObject : JSONNode
    {
        readonly List<KeyValuePair<string, JSONNode>> members = new List<KeyValuePair<string, JSONNode>>();

        public override JSONNode this[string key]
        {
            // A missing key gives null in this stub. In SimpleJSON it gives a placeholder node
            // that compares equal to null and adds itself to the object once a value is assigned
            // to it.
            get => members.FirstOrDefault(m => m.Key == key).Value;
            set
            {
                var at = members.FindIndex(m => m.Key == key);
                if (at < 0) members.Add(new KeyValuePair<string, JSONNode>(key, value));
                else members[at] = new KeyValuePair<string, JSONNode>(key, value);
            }
        }
        public override IEnumerator<KeyValuePair<string, JSONNode>> GetEnumerator() => members.GetEnumerator();

        internal override void Write(StringBuilder text)
        {
            text.Append('{');
            for (var i = 0; i < members.Count; i++)
            {
                if (i > 0) text.Append(',');
                Quote(text, members[i].Key);
                text.Append(':');
                (members[i].Value ?? new JSONNull()).Write(text);
            }
            text.Append('}');
        }
    }

    public class JSONArray : JSONNode
    {
        readonly List<JSONNode> items = new List<JSONNode>();

        public override JSONNode this[int index]
        {
            // An index out of range gives null here. In SimpleJSON it gives a placeholder node
            // that compares equal to null.
            get => index >= 0 && index < items.Count ? items[index] : null;
            set { if (index >= 0 && index < items.Count) items[index] = value; else items.Add(value); }
        }
        public override void Add(JSONNode node) => items.Add(node);
        public override IEnumerator<KeyValuePair<string, JSONNode>> GetEnumerator() =>
            items.Select(item => new KeyValuePair<string, JSONNode>(string.Empty, item)).GetEnumerator();

        internal override void Write(StringBuilder text)
        {
            text.Append('[');
            for (var i = 0; i < items.Count; i++)
            {
                if (i > 0) text.Append(',');
                (items[i] ?? new JSONNull()).Write(text);
            }
            text.Append(']');
        }
    }

    public class JSONString : JSONNode
    {
        readonly string value;
        public JSONString(string value) { this.value = value; }
        public override string Value => value;
        internal override void Write(StringBuilder text) => Quote(text, value);
    }

    public class JSONNumber : JSONNode
    {
        readonly double value;
        public JSONNumber(double value) { this.value = value; }
        public override string Value => value.ToString("R", CultureInfo.InvariantCulture);
        internal override void Write(StringBuilder text) => text.Append(Value);
    }

    public class JSONBool : JSONNode
    {
        readonly bool value;
        public JSONBool(bool value) { this.value = value; }
        public override string Value => value ? "true" : "false";
        internal override void Write(StringBuilder text) => text.Append(Value);
    }

    public class JSONNull : JSONNode
    {
        public override string Value => "null";
        internal override void Write(StringBuilder text) => text.Append("null");
    }
}
