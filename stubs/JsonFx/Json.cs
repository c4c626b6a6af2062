// Stand-in for JsonFx.Json (JsonReader/JsonWriter): hands on to Newtonsoft.Json with JsonFx's rules
// (public fields and properties, enums by name, ISO-8601 dates, nulls written, missing members ignored).
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace JsonFx.Json
{
    public class JsonReader
    {
        internal static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            Converters = { new StringEnumConverter() },
            DateFormatHandling = DateFormatHandling.IsoDateFormat,
            NullValueHandling = NullValueHandling.Include,
            MissingMemberHandling = MissingMemberHandling.Ignore,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore
        };

        public static T Deserialize<T>(string value) => JsonConvert.DeserializeObject<T>(value, Settings);
    }

    public class JsonWriter
    {
        public static string Serialize(object value) => JsonConvert.SerializeObject(value, JsonReader.Settings);
    }
}
