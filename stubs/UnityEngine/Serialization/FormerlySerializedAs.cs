// Stand-in for the Unity engine: FormerlySerializedAs, the attribute that keeps a renamed field's saved value (it only marks).
using System;

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class FormerlySerializedAsAttribute : Attribute
    {
        public FormerlySerializedAsAttribute(string oldName) { }
    }
}
