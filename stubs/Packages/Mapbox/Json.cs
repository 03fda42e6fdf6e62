// Stand-in for Mapbox.Json, the Json.NET copy that Mapbox ships: it hands on to Newtonsoft.Json.
using System;

namespace Mapbox.Json
{
    public static class JsonConvert
    {
        public static T DeserializeObject<T>(string value) => Newtonsoft.Json.JsonConvert.DeserializeObject<T>(value);
        public static object DeserializeObject(string value, Type type) => Newtonsoft.Json.JsonConvert.DeserializeObject(value, type);
        public static string SerializeObject(object value) => Newtonsoft.Json.JsonConvert.SerializeObject(value);
    }
}
