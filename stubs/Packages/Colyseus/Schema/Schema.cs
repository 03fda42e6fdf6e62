// Stand-in for the Colyseus SDK (Colyseus.Schema): Schema, the [Type] field attribute and DataChange. A schema
// object is filled from the room server's state changes; each batch raises OnChange with the changed fields.
using System;
using System.Collections.Generic;

namespace Colyseus.Schema
{
    /// <summary>Marks a synchronised field: its index, wire type ("string", "number", "int32", "boolean", "ref",
    /// "map", "array", ...) and, for "ref", "map" and "array", the child type.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class TypeAttribute : Attribute
    {
        public int Index { get; }
        public string FieldType { get; }
        public System.Type ChildType { get; }
        public string ChildPrimitiveType { get; }

        public TypeAttribute(int index, string type, System.Type childType = null, string childPrimitiveType = null)
        {
            Index = index;
            FieldType = type;
            ChildType = childType;
            ChildPrimitiveType = childPrimitiveType;
        }
    }

    /// <summary>One changed field of a schema object.</summary>
    public class DataChange
    {
        public string Field;
        public object Value;
        public object PreviousValue;
    }

    /// <summary>Base of the synchronised state classes. Only fields marked [Type] are synchronised.</summary>
    public class Schema
    {
        public event Action<List<DataChange>> OnChange;

        internal void RaiseChange(List<DataChange> changes) => OnChange?.Invoke(changes);
    }
}
