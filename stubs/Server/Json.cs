// Stand-in for the game's REST server: small helpers over System.Text.Json nodes, in which the server keeps its state.
using System.Globalization;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace StandIn.Server
{
    internal static class J
    {
        public static readonly JsonSerializerOptions Options = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        public static int Int(this JsonNode node, string key, int fallback = 0) => IntOrNull(node, key) ?? fallback;

        public static int? IntOrNull(this JsonNode node, string key)
        {
            var d = NumOrNull(node, key);
            return d == null ? null : (int)Math.Round(d.Value);
        }

        public static double Num(this JsonNode node, string key) => NumOrNull(node, key) ?? 0;

        public static double? NumOrNull(this JsonNode node, string key)
        {
            if (node?[key] is not JsonValue v) return null;
            if (v.TryGetValue<int>(out var i)) return i;
            if (v.TryGetValue<long>(out var l)) return l;
            if (v.TryGetValue<double>(out var d)) return d;
            if (v.TryGetValue<float>(out var f)) return f;
            if (v.TryGetValue<string>(out var s) && double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d)) return d;
            if (v.TryGetValue<bool>(out var b)) return b ? 1 : 0;
            return null;
        }

        public static string Str(this JsonNode node, string key)
        {
            if (node?[key] is not JsonValue v) return null;
            return v.TryGetValue<string>(out var s) ? s : v.ToJsonString();
        }

        public static bool Bool(this JsonNode node, string key)
        {
            if (node?[key] is not JsonValue v) return false;
            if (v.TryGetValue<bool>(out var b)) return b;
            return Num(node, key) != 0;
        }

        /// <summary>The array under key, created when missing.</summary>
        public static JsonArray Arr(this JsonObject node, string key)
        {
            if (node[key] is JsonArray a) return a;
            a = new JsonArray();
            node[key] = a;
            return a;
        }

        public static IEnumerable<JsonObject> Objects(this JsonNode array) => (array as JsonArray)?.OfType<JsonObject>() ?? Enumerable.Empty<JsonObject>();

        public static IEnumerable<int> Ints(this JsonNode array) =>
            (array as JsonArray)?.OfType<JsonValue>().Select(v => (int)Math.Round(Number(v))) ?? Enumerable.Empty<int>();

        /// <summary>The number a value holds, whatever numeric type it was made from.</summary>
        public static double Number(JsonNode value)
        {
            if (value is not JsonValue v) return 0;
            if (v.TryGetValue<int>(out var i)) return i;
            if (v.TryGetValue<long>(out var l)) return l;
            if (v.TryGetValue<double>(out var d)) return d;
            if (v.TryGetValue<float>(out var f)) return f;
            return 0;
        }

        public static JsonObject Copy(this JsonObject node) => (JsonObject)node.DeepClone();

        /// <summary>A new array of the items, each copied if it already belongs to another tree.</summary>
        public static JsonArray ToJsonArray(this IEnumerable<JsonNode> items) =>
            new JsonArray(items.Select(n => n?.Parent != null ? n.DeepClone() : n).ToArray());

        public static JsonArray IntArray(IEnumerable<int> items) => new JsonArray(items.Select(i => (JsonNode)i).ToArray());

        /// <summary>The date format the client parses exactly: UTC with milliseconds and Z.</summary>
        public static string Date(DateTime utc) => utc.ToUniversalTime().ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'", CultureInfo.InvariantCulture);

        public static DateTime? ParseDate(string text) =>
            DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out var d) ? d : null;
    }
}
