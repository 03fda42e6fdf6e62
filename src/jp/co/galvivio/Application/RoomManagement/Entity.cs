using System.Collections.Generic;
using Colyseus.Schema;

namespace jp.co.galvivio.Application.RoomManagement
{
    /// <summary>
    /// A synchronised object of the game room (a rider's look): an id, a type and named string attributes.
    /// </summary>
    public class Entity : Schema
    {
        [Type(0, "string")]
        public string id;
        [Type(1, "string")]
        public string type;
        [Type(2, "map", typeof(MapSchema<Attribute>))]
        public MapSchema<Attribute> attributes = new MapSchema<Attribute>();

        public void AddAttributeValue(string key, string dataType, string dataValue)
        {
            attributes[key] = new Attribute { dataType = dataType, dataValue = dataValue };
        }

        /// <summary>
        /// Changes the value of an attribute; an attribute not added yet is added as a string.
        /// </summary>
        public void UpdateAttribute(string key, string dataValue)
        {
            if (attributes.ContainsKey(key))
            {
                attributes[key].dataValue = dataValue;
            }
            else
            {
                AddAttributeValue(key, RoomConfig.SyncDataType.STRING.ToString(), dataValue);
            }
        }

        /// <summary>
        /// The entity as plain data for CREATE_ENTITY and UPDATE_ENTITY: id, type and the attributes by name.
        /// </summary>
        public Dictionary<string, object> OptimizeDataToSend()
        {
            var data = new Dictionary<string, object>();
            foreach (var attribute in attributes)
            {
                data[attribute.Key] = new Dictionary<string, string>
                {
                    { "dataType", attribute.Value.dataType },
                    { "dataValue", attribute.Value.dataValue },
                };
            }
            return new Dictionary<string, object>
            {
                { "id", id },
                { "type", type },
                { "attributes", data },
            };
        }

        public override string ToString()
        {
            return id + " (" + type + ")";
        }
    }
}
