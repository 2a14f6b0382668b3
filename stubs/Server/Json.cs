// Part of the game's server stand-in (see Program.cs): JSON helpers for the wire format.
using System.Collections.Generic;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Server_Stand_In
{
    public static class Json
    {
        public static readonly JsonSerializerOptions Options = new JsonSerializerOptions
        {
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
        };

        /// <summary>A message of this kind with these fields (name, value pairs).</summary>
        public static JsonObject Message(string kind, params (string name, JsonNode value)[] fields)
        {
            var o = new JsonObject { ["t"] = kind };
            foreach (var (name, value) in fields) o[name] = value;
            return o;
        }

        public static JsonObject Copy(Dictionary<string, JsonNode> vars)
        {
            var o = new JsonObject();
            foreach (var pair in vars) o[pair.Key] = pair.Value?.DeepClone();
            return o;
        }

        public static string Str(JsonObject o, string name) =>
            o[name] is JsonValue v && v.TryGetValue(out string s) ? s : null;

        public static int Int(JsonObject o, string name, int otherwise = -1) => Number(o[name], otherwise);

        /// <summary>A number, or a string that reads as one; else otherwise.</summary>
        public static int Number(JsonNode node, int otherwise = 0)
        {
            if (node is JsonValue v)
            {
                if (v.TryGetValue(out int i)) return i;
                if (v.TryGetValue(out long l)) return (int)l;
                if (v.TryGetValue(out double d)) return (int)d;
                if (v.TryGetValue(out string s) && int.TryParse(s, out i)) return i;
            }
            return otherwise;
        }

        public static bool Bool(JsonObject o, string name, bool otherwise = false) =>
            o[name] is JsonValue v && v.TryGetValue(out bool b) ? b : otherwise;

        /// <summary>Only plain values may be variables: numbers, strings, booleans (null deletes).</summary>
        public static bool IsPlain(JsonNode node) =>
            node == null || (node is JsonValue v && v.GetValueKind() != JsonValueKind.Object && v.GetValueKind() != JsonValueKind.Array);
    }
}
