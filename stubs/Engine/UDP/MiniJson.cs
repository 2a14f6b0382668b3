// Stand-in for the Unity Distribution Portal package's MiniJson: decodes JSON text into
// dictionaries, lists, strings, numbers (double) and booleans, through System.Text.Json.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace UnityEngine.UDP.Common
{
    public static class MiniJson
    {
        /// <summary>The decoded value; text that is not JSON gives null.</summary>
        public static Dictionary<string, object> JsonDecode(string json)
        {
            try
            {
                using (var document = JsonDocument.Parse(json))
                    return Value(document.RootElement) as Dictionary<string, object>;
            }
            catch (JsonException)
            {
                return null;
            }
        }

        private static object Value(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object: return e.EnumerateObject().ToDictionary(p => p.Name, p => Value(p.Value));
                case JsonValueKind.Array: return e.EnumerateArray().Select(Value).ToList();
                case JsonValueKind.String: return e.GetString();
                case JsonValueKind.Number: return e.GetDouble();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                default: return null;
            }
        }
    }
}
