// Stand-in for the Colyseus SDK (Colyseus.Schema): the decoder that applies the room server's state changes to
// the client's schema objects through their [Type] fields, and raises the change events once per batch.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace Colyseus.Schema
{
    /// <summary>One state change: at the object reached by Path (field names, map keys, array indexes), set the
    /// field Key ('s'), add or replace the item Key ('a'), or remove it ('r').</summary>
    internal sealed class StateOp
    {
        public string[] Path;
        public char Kind;
        public string Key;
        public JToken Value;
    }

    internal sealed class SchemaMismatchException : Exception
    {
        public SchemaMismatchException(string detail)
            : base("Local schema mismatch from server. Use \"schema-codegen\" to generate up-to-date local definitions. (" + detail + ")") { }
    }

    internal static class Decoder
    {
        static readonly ConcurrentDictionary<System.Type, Dictionary<string, FieldInfo>> fields =
            new ConcurrentDictionary<System.Type, Dictionary<string, FieldInfo>>();

        static Dictionary<string, FieldInfo> Fields(System.Type type) => fields.GetOrAdd(type, t =>
            t.GetFields(BindingFlags.Public | BindingFlags.Instance)
             .Where(f => f.GetCustomAttribute<TypeAttribute>() != null)
             .ToDictionary(f => f.Name));

        static bool IsSchema(System.Type t) => typeof(Schema).IsAssignableFrom(t);
        static bool IsCollection(System.Type t) => typeof(ISchemaCollection).IsAssignableFrom(t);

        static FieldInfo Field(System.Type type, string name)
        {
            if (!Fields(type).TryGetValue(name, out var f))
                throw new SchemaMismatchException($"{type.Name} has no field '{name}'");
            return f;
        }

        /// <summary>Checks that every field in the server's state exists in the local classes.</summary>
        public static void Validate(System.Type type, JToken value)
        {
            if (!(value is JObject obj)) return;
            if (IsCollection(type))
            {
                var child = ChildType(type);
                foreach (var p in obj.Properties()) Validate(child, p.Value);
                return;
            }
            if (!IsSchema(type)) return;
            foreach (var p in obj.Properties()) Validate(Field(type, p.Name).FieldType, p.Value);
        }

        static System.Type ChildType(System.Type collectionType) => collectionType.GetGenericArguments()[0];

        /// <summary>Builds a value of the given type from its JSON form; collections are filled in place.</summary>
        static object Decode(JToken value, System.Type type, object existing)
        {
            if (value == null || value.Type == JTokenType.Null) return IsCollection(type) ? existing : null;
            if (IsCollection(type))
            {
                var collection = (ISchemaCollection)(existing ?? Activator.CreateInstance(type));
                foreach (var p in ((JObject)value).Properties())
                    collection.Put(p.Name, Decode(p.Value, collection.ChildType, null));
                return collection;
            }
            if (IsSchema(type))
            {
                var schema = Activator.CreateInstance(type);
                foreach (var p in ((JObject)value).Properties())
                {
                    var f = Field(type, p.Name);
                    f.SetValue(schema, Decode(p.Value, f.FieldType, f.GetValue(schema)));
                }
                return schema;
            }
            return value.ToObject(type);
        }

        /// <summary>Applies a batch of changes to the state, then raises the events: adds and removes in order,
        /// each changed object's OnChange, and each collection's OnChange for items something changed inside.</summary>
        public static void Apply(object root, IEnumerable<StateOp> ops)
        {
            // Changes arrive here as JSON operations that are applied through reflection on the
            // [Type] fields. The Colyseus SDK's decoder instead reads the room's state as
            // binary-encoded patches.
            var events = new List<Action>();
            var changed = new List<(Schema schema, List<DataChange> changes)>();
            var touched = new List<(ISchemaCollection collection, string key)>();

            foreach (var op in ops)
            {
                object target = root;
                var parents = new List<(ISchemaCollection, string)>();
                foreach (var segment in op.Path)
                {
                    if (target is ISchemaCollection c) { parents.Add((c, segment)); target = c.Get(segment); }
                    else if (target != null) target = Field(target.GetType(), segment).GetValue(target);
                    if (target == null) break;
                }
                if (target == null) continue;

                if (target is ISchemaCollection collection)
                {
                    var key = op.Key;
                    if (op.Kind == 'r')
                    {
                        if (!collection.Contains(key)) continue;
                        var old = collection.Get(key);
                        collection.Delete(key);
                        events.Add(() => collection.RaiseRemove(key, old));
                    }
                    else
                    {
                        var existed = collection.Contains(key);
                        var item = Decode(op.Value, collection.ChildType, null);
                        collection.Put(key, item);
                        events.Add(existed ? () => collection.RaiseChange(key, item) : (Action)(() => collection.RaiseAdd(key, item)));
                    }
                }
                else if (target is Schema schema)
                {
                    var f = Field(schema.GetType(), op.Key);
                    var previous = f.GetValue(schema);
                    var value = Decode(op.Value, f.FieldType, IsCollection(f.FieldType) ? previous : null);
                    f.SetValue(schema, value);
                    var entry = changed.FirstOrDefault(x => ReferenceEquals(x.schema, schema));
                    if (entry.schema == null) { entry = (schema, new List<DataChange>()); changed.Add(entry); }
                    entry.changes.Add(new DataChange { Field = op.Key, Value = value, PreviousValue = previous });
                }
                foreach (var p in parents)
                    if (!touched.Any(t => ReferenceEquals(t.collection, p.Item1) && t.key == p.Item2)) touched.Add(p);
            }

            foreach (var e in events) e();
            foreach (var (schema, changes) in changed) schema.RaiseChange(changes);
            foreach (var (collection, key) in touched)
                if (collection.Contains(key)) collection.RaiseChange(key, collection.Get(key));
        }
    }
}
