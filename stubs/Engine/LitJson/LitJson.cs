// Stand-in for the LitJson library: a small version that has only the members the game's scripts
// call. System.Text.Json does the parsing and the writing. Unlike the real LitJson, reading a key
// that an object lacks gives null (jd["x"] != null is how the game checks for a field).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace LitJson
{
    /// <summary>One JSON value: an object (keys kept in the order they came), an array, a string,
    /// an int, a long, a double or a bool. A JSON null is a null reference, not a JsonData.</summary>
    public class JsonData : IEnumerable
    {
        private readonly object _value;

        private JsonData(object value)
        {
            _value = value;
        }

        private OrderedDictionary<string, JsonData> Obj => _value as OrderedDictionary<string, JsonData>;
        private List<JsonData> Arr => _value as List<JsonData>;

        /// <summary>An object's field, or null when the object has no such key.</summary>
        public JsonData this[string key]
        {
            get
            {
                var obj = Obj ?? throw new InvalidOperationException("Instance of JsonData is not a dictionary");
                return obj.TryGetValue(key, out var v) ? v : null;
            }
        }

        /// <summary>An array's element.</summary>
        public JsonData this[int index]
        {
            get
            {
                var arr = Arr ?? throw new InvalidOperationException("Instance of JsonData is not a list");
                return arr[index];
            }
        }

        /// <summary>The number of elements of an array or fields of an object.</summary>
        public int Count
        {
            get
            {
                if (Arr != null) return Arr.Count;
                if (Obj != null) return Obj.Count;
                throw new InvalidOperationException("Instance of JsonData is not a collection");
            }
        }

        /// <summary>Whether this is an object that has the key.</summary>
        public bool Contains(string key)
        {
            return Obj != null && Obj.ContainsKey(key);
        }

        /// <summary>An array gives its elements; an object, as in LitJson, its key/value pairs.</summary>
        public IEnumerator GetEnumerator()
        {
            if (Arr != null) return Arr.GetEnumerator();
            if (Obj != null) return Obj.GetEnumerator();
            throw new InvalidOperationException("Instance of JsonData is not a collection");
        }

        public static explicit operator string(JsonData data)
        {
            return data._value as string ?? throw new InvalidCastException("Instance of JsonData doesn't hold a string");
        }

        public static explicit operator int(JsonData data)
        {
            return data._value is int i ? i : throw new InvalidCastException("Instance of JsonData doesn't hold an int");
        }

        /// <summary>A string gives itself; numbers and bools their text (invariant culture, bools
        /// "True"/"False" as in LitJson).</summary>
        public override string ToString()
        {
            switch (_value)
            {
                case string s: return s;
                case double d: return d.ToString("R", CultureInfo.InvariantCulture);
                case IFormattable f: return f.ToString(null, CultureInfo.InvariantCulture);
                case List<JsonData> _: return "JsonData array";
                case OrderedDictionary<string, JsonData> _: return "JsonData object";
                default: return _value.ToString();
            }
        }

        /// <summary>Compact JSON text of this value.</summary>
        public string ToJson()
        {
            var stream = new MemoryStream();
            var options = new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
            using (var writer = new Utf8JsonWriter(stream, options))
                Write(writer, this);
            return Encoding.UTF8.GetString(stream.ToArray());
        }

        private static void Write(Utf8JsonWriter writer, JsonData data)
        {
            switch (data?._value)
            {
                case null: writer.WriteNullValue(); break;
                case string s: writer.WriteStringValue(s); break;
                case int i: writer.WriteNumberValue(i); break;
                case long l: writer.WriteNumberValue(l); break;
                case bool b: writer.WriteBooleanValue(b); break;
                case double d:
                    // As LitJson writes it: round-trip text, with ".0" when it would read as a whole number.
                    var text = d.ToString("R", CultureInfo.InvariantCulture);
                    if (text.IndexOf('.') < 0 && text.IndexOf('E') < 0) text += ".0";
                    writer.WriteRawValue(text);
                    break;
                case List<JsonData> arr:
                    writer.WriteStartArray();
                    foreach (var item in arr) Write(writer, item);
                    writer.WriteEndArray();
                    break;
                case OrderedDictionary<string, JsonData> obj:
                    writer.WriteStartObject();
                    foreach (var pair in obj)
                    {
                        writer.WritePropertyName(pair.Key);
                        Write(writer, pair.Value);
                    }
                    writer.WriteEndObject();
                    break;
            }
        }

        internal static JsonData From(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    var obj = new OrderedDictionary<string, JsonData>();
                    foreach (var p in e.EnumerateObject()) obj[p.Name] = From(p.Value);
                    return new JsonData(obj);
                case JsonValueKind.Array:
                    var arr = new List<JsonData>();
                    foreach (var item in e.EnumerateArray()) arr.Add(From(item));
                    return new JsonData(arr);
                case JsonValueKind.String: return new JsonData(e.GetString());
                case JsonValueKind.Number:
                    if (e.TryGetInt32(out int i)) return new JsonData(i);
                    if (e.TryGetInt64(out long l)) return new JsonData(l);
                    return new JsonData(e.GetDouble());
                case JsonValueKind.True: return new JsonData(true);
                case JsonValueKind.False: return new JsonData(false);
                default: return null;
            }
        }
    }

    /// <summary>JSON text to be read by JsonMapper.ToObject.</summary>
    public class JsonReader
    {
        internal readonly string Text;

        public JsonReader(string json_text)
        {
            Text = json_text;
        }
    }

    public static class JsonMapper
    {
        /// <summary>Reads the first JSON value of the reader's text; as with LitJson, whatever
        /// follows that value is not read. A JSON null gives null.</summary>
        public static JsonData ToObject(JsonReader reader)
        {
            var json = new Utf8JsonReader(Encoding.UTF8.GetBytes(reader.Text),
                new JsonReaderOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true });
            using (var doc = JsonDocument.ParseValue(ref json))
                return JsonData.From(doc.RootElement);
        }
    }
}
