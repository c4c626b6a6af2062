// Stand-in for the game server: one request as a handler sees it, and the refusal it may answer.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public class Call
    {
        public readonly State State;
        public readonly JObject Body;
        public UserRecord User;

        public Call(State state, JObject body)
        {
            State = state;
            Body = body;
        }

        public JToken Need(string key)
        {
            JToken value = Body[key];
            if (value == null || value.Type == JTokenType.Null)
                throw new Refusal("missing_parameter: " + key, 400);
            return value;
        }

        public string Str(string key) { return Need(key).ToString(); }
        public int Int(string key) { return Need(key).Value<int>(); }
        public JObject Obj(string key) { return (JObject)Need(key); }
        public List<string> Strings(string key) { return Need(key).Select(t => t.ToString()).ToList(); }
        public string Opt(string key) { return Body.Value<string>(key); }
    }

    // A refused call: answered as Success false with this message.
    public class Refusal : Exception
    {
        public readonly int Code;
        public Refusal(string message, int code = 1) : base(message) { Code = code; }
    }

    public class Route
    {
        public bool Authed;
        public Func<Call, object> Handler;
    }

    // The wire rules of the client's JSON: enums by name, ISO dates, nulls written.
    public static class Json
    {
        public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            Converters = { new StringEnumConverter() },
            DateTimeZoneHandling = DateTimeZoneHandling.Utc
        };

        public static string Write(object value) { return JsonConvert.SerializeObject(value, Formatting.None, Settings); }
        public static JToken Token(object value) { return JToken.FromObject(value, JsonSerializer.Create(Settings)); }
        public static T Read<T>(JToken token) { return token.ToObject<T>(JsonSerializer.Create(Settings)); }
    }
}
