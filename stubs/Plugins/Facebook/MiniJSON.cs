// Stand-in for the Facebook SDK: Facebook.MiniJSON.Json, the same reader and writer as MiniJSON.Json.
using System.IO;

namespace Facebook.MiniJSON
{
    public static class Json
    {
        public static object Deserialize(string json)
        {
            return global::MiniJSON.Json.Deserialize(json);
        }

        public static object Deserialize(TextReader json)
        {
            return global::MiniJSON.Json.Deserialize(json);
        }

        public static string Serialize(object obj)
        {
            return global::MiniJSON.Json.Serialize(obj);
        }
    }
}
