/*
 * Two round-trip demos for JNSimpleObjectModel with Newtonsoft.Json: one through a JSON string,
 * one through BSON bytes in memory streams, each logging one field of the result.
 */
using System.Collections.Generic;
using System.IO;

using Newtonsoft.Json;
using Newtonsoft.Json.Bson;

using UnityEngine;

namespace RenleRa.Json.Examples
{
    public class JNSimpleObjectSample
    {
        public void Sample()
        {
            JNSimpleObjectModel sampleModel = new JNSimpleObjectModel()
            {
                IntValue = 5,
                FloatValue = 4.98f,
                StringValue = "Simple Object",
                IntList = new List<int>() { 4, 7, 25, 34 },
                ObjectType = JNObjectType.BaseClass
            };

            // Default settings write the public properties by name, the list as an array and the
            // enum as its number; deserializing builds a new model, so the log prints 4.
            string serialized = JsonConvert.SerializeObject(sampleModel);

            JNSimpleObjectModel deserializedModel = JsonConvert.DeserializeObject<JNSimpleObjectModel>(serialized);

            Debug.Log(deserializedModel.IntList.Count);
        }
    }

    public class JNBsonSample
    {
        public void Sample()
        {
            JNSimpleObjectModel sampleModel = new JNSimpleObjectModel()
            {
                IntValue = 5,
                FloatValue = 4.98f,
                StringValue = "Simple Object",
                IntList = new List<int>() { 4, 7, 25, 34 },
                ObjectType = JNObjectType.BaseClass
            };

            byte[] bytes = new byte[0];

            using (MemoryStream dataStream = new MemoryStream())
            {
                using (BsonWriter writer = new BsonWriter(dataStream))
                {
                    JsonSerializer serializer = new JsonSerializer();
                    serializer.Serialize(writer, sampleModel);
                }

                // MemoryStream.ToArray still returns the bytes after the stream is closed, so it
                // can follow the writer's disposal.
                bytes = dataStream.ToArray();

                // Base64 only makes the binary BSON printable for the log.
                string encoded = System.Convert.ToBase64String(bytes);

                Debug.Log(encoded);
            }

            JNSimpleObjectModel deserialized;
            // A new stream over the saved bytes, because the first stream is already disposed.
            using (MemoryStream dataStream = new MemoryStream(bytes))
            {
                using (BsonReader reader = new BsonReader(dataStream))
                {
                    JsonSerializer serializer = new JsonSerializer();
                    deserialized = serializer.Deserialize<JNSimpleObjectModel>(reader);
                }
            }

            // Logs only if the reader produced an object.
            if (deserialized != null)
            {
                Debug.Log(deserialized.StringValue);
            }
        }
    }
}
