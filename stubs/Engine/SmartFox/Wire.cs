// Part of the stand-in for the SmartFox 1.x client API: the wire format between SmartFoxClient and
// the server stand-in (stubs/Server). One JSON object per line (UTF-8, '\n'), its kind in "t".
//   client → server: hello, rndK, login, logout, xt, pubMsg, joinRoom, setUvars, setRvars
//   server → client: apiOK/apiKO, rndK, me, xt, rmList, roomAdd, roomDel, uCount, joinOK, joinKO,
//                    roomLeft, uER, userGone, uVars, rVars, pubMsg, dmnMsg, obj, logout
// The full list with fields is at the top of stubs/Server/Program.cs.
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using SmartFoxClientAPI.Data;

namespace SmartFoxClientAPI
{
    internal static class Wire
    {
        public const string Api = "sfs1-standin-1";

        private static readonly JsonWriterOptions Options = new JsonWriterOptions
        {
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
        };

        /// <summary>One message: its kind and its fields (name, value pairs).</summary>
        public static string Message(string kind, params object[] fields)
        {
            using var buffer = new MemoryStream();
            using (var w = new Utf8JsonWriter(buffer, Options))
            {
                w.WriteStartObject();
                w.WriteString("t", kind);
                for (int i = 0; i + 1 < fields.Length; i += 2)
                {
                    w.WritePropertyName((string)fields[i]);
                    Write(w, fields[i + 1]);
                }
                w.WriteEndObject();
            }
            return Encoding.UTF8.GetString(buffer.ToArray());
        }

        /// <summary>A value as JSON: Hashtable/IDictionary → object, other collections → array.</summary>
        private static void Write(Utf8JsonWriter w, object value)
        {
            switch (value)
            {
                case null: w.WriteNullValue(); break;
                case string s: w.WriteStringValue(s); break;
                case bool b: w.WriteBooleanValue(b); break;
                case char c: w.WriteStringValue(c.ToString()); break;
                case int i: w.WriteNumberValue(i); break;
                case long l: w.WriteNumberValue(l); break;
                case short sh: w.WriteNumberValue(sh); break;
                case byte by: w.WriteNumberValue(by); break;
                case uint ui: w.WriteNumberValue(ui); break;
                case ulong ul: w.WriteNumberValue(ul); break;
                case float f: w.WriteNumberValue(f); break;
                case double d: w.WriteNumberValue(d); break;
                case decimal m: w.WriteNumberValue(m); break;
                case Enum e: w.WriteNumberValue(Convert.ToInt64(e)); break;
                case JsonElement je: je.WriteTo(w); break;
                case SFSObject o:
                    w.WriteStartObject();
                    foreach (var key in o.Keys()) { w.WritePropertyName(key.ToString()); Write(w, o.Get(key)); }
                    w.WriteEndObject();
                    break;
                case IDictionary dict:
                    w.WriteStartObject();
                    foreach (DictionaryEntry entry in dict) { w.WritePropertyName(entry.Key.ToString()); Write(w, entry.Value); }
                    w.WriteEndObject();
                    break;
                case IEnumerable list:
                    w.WriteStartArray();
                    foreach (var item in list) Write(w, item);
                    w.WriteEndArray();
                    break;
                default: w.WriteStringValue(value.ToString()); break;
            }
        }

        /// <summary>A variable's value as the API gives it: double, string, bool or null.</summary>
        public static object Value(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Number: return e.GetDouble();
                case JsonValueKind.String: return e.GetString();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                case JsonValueKind.Null:
                case JsonValueKind.Undefined: return null;
                default: return e.GetRawText();
            }
        }

        public static SFSObject Object(JsonElement e)
        {
            var o = new SFSObject();
            foreach (var p in e.EnumerateObject())
                o.Put(p.Name, p.Value.ValueKind == JsonValueKind.Object ? Object(p.Value)
                    : p.Value.ValueKind == JsonValueKind.Array ? List(p.Value) : Value(p.Value));
            return o;
        }

        private static ArrayList List(JsonElement e)
        {
            var list = new ArrayList();
            foreach (var item in e.EnumerateArray())
                list.Add(item.ValueKind == JsonValueKind.Object ? Object(item)
                    : item.ValueKind == JsonValueKind.Array ? List(item) : Value(item));
            return list;
        }

        public static string Str(JsonElement e, string name) =>
            e.TryGetProperty(name, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : null;

        public static int Int(JsonElement e, string name, int otherwise = -1) =>
            e.TryGetProperty(name, out var v) && v.ValueKind == JsonValueKind.Number ? (int)v.GetDouble() : otherwise;

        public static bool Bool(JsonElement e, string name) =>
            e.TryGetProperty(name, out var v) && v.ValueKind == JsonValueKind.True;
    }
}
