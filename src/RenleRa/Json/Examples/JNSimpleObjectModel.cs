/*
 * A plain data model of auto-properties that the samples serialize to JSON and to BSON; the
 * subclass adds one more string property.
 */
using System.Collections.Generic;

namespace RenleRa.Json.Examples
{
    public class JNSimpleObjectModel
    {
        public int IntValue
        {
            get;
            set;
        }

        public float FloatValue
        {
            get;
            set;
        }

        public string StringValue
        {
            get;
            set;
        }

        public List<int> IntList
        {
            get;
            set;
        }

        public JNObjectType ObjectType
        {
            get;
            set;
        }
    }

    public class JNSubClassModel : JNSimpleObjectModel
    {
        public string SubClassStringValue
        {
            get;
            set;
        }
    }
}
