// Stand-in for the Spine runtime: Spine.Json, reading JSON into Dictionary<string, object>, List<object>, string, long, double, bool and null and writing those back (hands on to Newtonsoft.Json).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;

namespace Spine
{
    public static class Json
    {
        /// <summary>The value the text holds, or null when it is empty or not JSON.</summary>
        public static object Deserialize(TextReader text)
        {
            if (text == null) return null;
            var reader = new JsonTextReader(text)
            {
                DateParseHandling = DateParseHandling.None,
                FloatParseHandling = FloatParseHandling.Double,
            };
            try
            {
                if (!reader.Read()) return null;
                var value = ReadValue(reader);
                return reader.Read() ? null : value;
            }
            catch (JsonException)
            {
                return null;
            }
        }

        /// <summary>
        /// Dictionaries become objects (keys as text), other collections arrays, numbers and booleans
        /// stay as they are; anything else, an enum too, is written as its ToString() text.
        /// </summary>
        public static string Serialize(object obj)
        {
            var text = new StringWriter(CultureInfo.InvariantCulture);
            using (var writer = new JsonTextWriter(text))
                WriteValue(writer, obj);
            return text.ToString();
        }

        static object ReadValue(JsonTextReader reader)
        {
            switch (reader.TokenType)
            {
                case JsonToken.StartObject:
                    var dictionary = new Dictionary<string, object>();
                    while (reader.Read() && reader.TokenType != JsonToken.EndObject)
                    {
                        var key = (string)reader.Value;
                        if (!reader.Read()) throw new JsonReaderException("Unexpected end of JSON.");
                        dictionary[key] = ReadValue(reader);
                    }
                    if (reader.TokenType != JsonToken.EndObject) throw new JsonReaderException("Unexpected end of JSON.");
                    return dictionary;
                case JsonToken.StartArray:
                    var list = new List<object>();
                    while (reader.Read() && reader.TokenType != JsonToken.EndArray)
                        list.Add(ReadValue(reader));
                    if (reader.TokenType != JsonToken.EndArray) throw new JsonReaderException("Unexpected end of JSON.");
                    return list;
                case JsonToken.Integer:
                    return reader.Value is long ? reader.Value : Convert.ToDouble(reader.Value, CultureInfo.InvariantCulture);
                case JsonToken.Float:
                case JsonToken.String:
                case JsonToken.Boolean:
                    return reader.Value;
                case JsonToken.Null:
                    return null;
                default:
                    throw new JsonReaderException("Unexpected token " + reader.TokenType + ".");
            }
        }

        static void WriteValue(JsonTextWriter writer, object value)
        {
            switch (value)
            {
                case null:
                    writer.WriteNull();
                    break;
                case string s:
                    writer.WriteValue(s);
                    break;
                case bool b:
                    writer.WriteValue(b);
                    break;
                case IDictionary dictionary:
                    writer.WriteStartObject();
                    foreach (DictionaryEntry entry in dictionary)
                    {
                        writer.WritePropertyName(Convert.ToString(entry.Key, CultureInfo.InvariantCulture));
                        WriteValue(writer, entry.Value);
                    }
                    writer.WriteEndObject();
                    break;
                case IEnumerable collection:
                    writer.WriteStartArray();
                    foreach (var item in collection) WriteValue(writer, item);
                    writer.WriteEndArray();
                    break;
                case float f:
                    writer.WriteValue(f);
                    break;
                case double d:
                    writer.WriteValue(d);
                    break;
                case decimal m:
                    writer.WriteValue(m);
                    break;
                case sbyte _:
                case byte _:
                case short _:
                case ushort _:
                case int _:
                case uint _:
                case long _:
                    writer.WriteValue(Convert.ToInt64(value, CultureInfo.InvariantCulture));
                    break;
                case ulong u:
                    writer.WriteValue(u);
                    break;
                default:
                    writer.WriteValue(value.ToString());
                    break;
            }
        }
    }
}
