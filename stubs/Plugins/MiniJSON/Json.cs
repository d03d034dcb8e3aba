// Stand-in for MiniJSON: Json.Serialize / Json.Deserialize, handed on to Newtonsoft.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Numerics;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MiniJSON
{
    /// <summary>
    /// Reads JSON into plain objects: an object becomes Dictionary&lt;string, object&gt;, an array
    /// List&lt;object&gt;, a whole number long, any other number double, and true/false/null bool or
    /// null. Writes such objects back; values of any other type are written as their ToString()
    /// text, so an enum is written as its name.
    /// </summary>
    public static class Json
    {
        /// <summary>Returns null when the text is not valid JSON.</summary>
        public static object Deserialize(string json)
        {
            if (json == null)
                return null;
            return Deserialize(new StringReader(json));
        }

        /// <summary>Reads the first JSON value of the text; returns null when it is not valid JSON.</summary>
        public static object Deserialize(TextReader json)
        {
            if (json == null)
                return null;
            var reader = new JsonTextReader(json)
            {
                DateParseHandling = DateParseHandling.None,
                FloatParseHandling = FloatParseHandling.Double,
                CloseInput = false
            };
            try
            {
                if (!Next(reader))
                    return null;
                return ReadValue(reader);
            }
            catch (JsonException)
            {
                return null;
            }
        }

        public static string Serialize(object obj)
        {
            var text = new StringWriter(CultureInfo.InvariantCulture);
            using (var writer = new JsonTextWriter(text))
            {
                WriteValue(writer, obj);
            }
            return text.ToString();
        }

        static bool Next(JsonReader reader)
        {
            while (reader.Read())
            {
                if (reader.TokenType != JsonToken.Comment)
                    return true;
            }
            return false;
        }

        static object ReadValue(JsonReader reader)
        {
            switch (reader.TokenType)
            {
                case JsonToken.StartObject:
                    var obj = new Dictionary<string, object>();
                    while (Next(reader) && reader.TokenType == JsonToken.PropertyName)
                    {
                        string key = (string)reader.Value;
                        if (!Next(reader))
                            throw new JsonReaderException("Unexpected end of JSON after '" + key + "'");
                        obj[key] = ReadValue(reader);
                    }
                    if (reader.TokenType != JsonToken.EndObject)
                        throw new JsonReaderException("Unterminated JSON object");
                    return obj;
                case JsonToken.StartArray:
                    var list = new List<object>();
                    while (Next(reader) && reader.TokenType != JsonToken.EndArray)
                        list.Add(ReadValue(reader));
                    if (reader.TokenType != JsonToken.EndArray)
                        throw new JsonReaderException("Unterminated JSON array");
                    return list;
                case JsonToken.Integer:
                    if (reader.Value is BigInteger)
                        return (double)(BigInteger)reader.Value;
                    return Convert.ToInt64(reader.Value, CultureInfo.InvariantCulture);
                case JsonToken.Float:
                    return Convert.ToDouble(reader.Value, CultureInfo.InvariantCulture);
                case JsonToken.String:
                case JsonToken.Boolean:
                    return reader.Value;
                case JsonToken.Null:
                case JsonToken.Undefined:
                    return null;
                default:
                    throw new JsonReaderException("Unexpected JSON token " + reader.TokenType);
            }
        }

        static void WriteValue(JsonWriter writer, object value)
        {
            if (value == null)
                writer.WriteNull();
            else if (value is string)
                writer.WriteValue((string)value);
            else if (value is bool)
                writer.WriteValue((bool)value);
            else if (value is JToken)
                ((JToken)value).WriteTo(writer);
            else if (value is IDictionary)
            {
                writer.WriteStartObject();
                foreach (DictionaryEntry entry in (IDictionary)value)
                {
                    writer.WritePropertyName(entry.Key.ToString());
                    WriteValue(writer, entry.Value);
                }
                writer.WriteEndObject();
            }
            else if (value is IList)
            {
                writer.WriteStartArray();
                foreach (object item in (IList)value)
                    WriteValue(writer, item);
                writer.WriteEndArray();
            }
            else if (value is char)
                writer.WriteValue(value.ToString());
            else if (value is float)
                writer.WriteValue((float)value);
            else if (value is double)
                writer.WriteValue((double)value);
            else if (value is decimal)
                writer.WriteValue((decimal)value);
            else if (value is ulong)
                writer.WriteValue((ulong)value);
            else if (value is int || value is uint || value is long || value is short || value is ushort || value is sbyte || value is byte)
                writer.WriteValue(Convert.ToInt64(value, CultureInfo.InvariantCulture));
            else
                writer.WriteValue(value.ToString());
        }
    }
}
