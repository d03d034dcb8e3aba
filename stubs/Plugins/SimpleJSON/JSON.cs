// Stand-in for SimpleJSON: JSON.Parse and JSONNode, handed on to Newtonsoft.Json.
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SimpleJSON
{
    public static class JSON
    {
        /// <summary>Returns null when the text is not valid JSON.</summary>
        public static JSONNode Parse(string aJSON)
        {
            if (aJSON == null)
                return null;
            try
            {
                var reader = new JsonTextReader(new StringReader(aJSON)) { DateParseHandling = DateParseHandling.None };
                return JSONNode.Wrap(JToken.ReadFrom(reader));
            }
            catch (JsonException)
            {
                return null;
            }
        }
    }

    /// <summary>
    /// One value of a parsed JSON text. A key or index that is not there reads as null;
    /// ToString() writes the value back as JSON text.
    /// </summary>
    public class JSONNode
    {
        readonly JToken token;

        JSONNode(JToken token)
        {
            this.token = token;
        }

        internal static JSONNode Wrap(JToken token)
        {
            return token == null ? null : new JSONNode(token);
        }

        public JSONNode this[string aKey]
        {
            get
            {
                var obj = token as JObject;
                return obj == null ? null : Wrap(obj[aKey]);
            }
        }

        public JSONNode this[int aIndex]
        {
            get
            {
                var array = token as JArray;
                return array == null || aIndex < 0 || aIndex >= array.Count ? null : Wrap(array[aIndex]);
            }
        }

        /// <summary>The text of a string, number or boolean; empty for an object, an array or null.</summary>
        public string Value
        {
            get
            {
                var value = token as JValue;
                if (value == null || value.Value == null)
                    return string.Empty;
                return token.Type == JTokenType.String ? (string)value.Value : token.ToString(Formatting.None);
            }
        }

        public int Count
        {
            get
            {
                var container = token as JContainer;
                return container == null ? 0 : container.Count;
            }
        }

        public override string ToString()
        {
            return token.ToString(Formatting.None);
        }
    }
}
