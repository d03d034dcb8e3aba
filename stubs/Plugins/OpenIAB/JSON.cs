// Stand-in for OpenIAB (OnePF): JSON, a reader of one JSON object's fields, handed on to Newtonsoft.Json.
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace OnePF
{
    public class JSON
    {
        readonly JObject fields;

        /// <summary>Text that is not a JSON object gives an object with no fields.</summary>
        public JSON(string json)
        {
            try
            {
                var reader = new JsonTextReader(new StringReader(json ?? string.Empty)) { DateParseHandling = DateParseHandling.None };
                fields = JToken.ReadFrom(reader) as JObject;
            }
            catch (JsonException)
            {
            }
            if (fields == null)
                fields = new JObject();
        }

        /// <summary>The field's text; empty when the field is missing or null.</summary>
        public string ToString(string key)
        {
            JToken value = fields[key];
            if (value == null || value.Type == JTokenType.Null)
                return string.Empty;
            return value.Type == JTokenType.String ? (string)value : value.ToString(Formatting.None);
        }

        public override string ToString()
        {
            return fields.ToString(Formatting.None);
        }
    }
}
