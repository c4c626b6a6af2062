// Stand-in for Facebook.MiniJSON.Json: parses with Newtonsoft into Dictionary<string, object>, List<object> and plain values.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Facebook.MiniJSON
{
    public static class Json
    {
        public static object Deserialize(string json)
        {
            if (json == null) return null;
            try { return Plain(JToken.Parse(json)); }
            catch (Newtonsoft.Json.JsonReaderException) { return null; }
        }

        static object Plain(JToken t)
        {
            switch (t)
            {
                case JObject o: return o.Properties().ToDictionary(p => p.Name, p => Plain(p.Value));
                case JArray a: return a.Select(Plain).ToList();
                // ISO date strings come back as DateTime here; MiniJSON returns them as strings.
                case JValue v: return v.Value;
                default: return null;
            }
        }
    }
}
