// Stand-in for the Unity engine: UnityEngine.Object (identity, destruction, Instantiate, Find).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        static int nextId = 1;
        int instanceId = nextId++;
        internal bool destroyed;
        string objectName = "";

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        public HideFlags hideFlags { get; set; }

        public override int GetHashCode() { return instanceId; }

        public override bool Equals(object other)
        {
            var o = other as Object;
            if (other != null && o == null) return false;
            return CompareObjects(this, o);
        }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        static bool IsAlive(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }

        static bool CompareObjects(Object a, Object b)
        {
            bool aNull = !IsAlive(a), bNull = !IsAlive(b);
            if (aNull && bNull) return true;
            if (aNull || bNull) return false;
            return ReferenceEquals(a, b);
        }

        public static bool operator ==(Object a, Object b) { return CompareObjects(a, b); }
        public static bool operator !=(Object a, Object b) { return !CompareObjects(a, b); }
        public static implicit operator bool(Object o) { return IsAlive(o); }

        /// <summary>Destroys after this frame's Update loop.</summary>
        public static void Destroy(Object obj)
        {
            if (!IsAlive(obj)) return;
            PlayerLoop.ScheduleDestroy(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (!IsAlive(obj)) return;
            obj.DestroyNow();
        }

        internal virtual void DestroyNow() { destroyed = true; }

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.keepOnLoad = true;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Clone(original, null, null, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Clone(original, null, position, rotation);
        }

        static Object Clone(Object original, Transform parent, Vector3? position, Quaternion? rotation)
        {
            if (!IsAlive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var sourceGo = original as GameObject ?? (original as Component)?.gameObject;
            if (sourceGo == null)
            {
                // An Object that is neither a GameObject nor a Component is copied field by field
                // with MemberwiseClone, so the copy shares its arrays, lists and other referenced
                // objects with the original; Unity's Instantiate copies such an object through
                // serialization, and the copy's serialized collections are its own.
                var copy = (Object)original.MemberwiseClone();
                copy.instanceId = nextId++;
                copy.destroyed = false;
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            var cloneGo = sourceGo.CloneHierarchy(map);
            cloneGo.name = sourceGo.name + "(Clone)";
            foreach (var pair in map)
                if (pair.Key is Component c && !(c is Transform)) CopyFields(c, (Component)pair.Value, map);
            if (parent != null) cloneGo.transform.SetParent(parent, false);
            if (position.HasValue) cloneGo.transform.position = position.Value;
            if (rotation.HasValue) cloneGo.transform.rotation = rotation.Value;
            PlayerLoop.AddToScene(cloneGo);
            return original is Component ? map[original] : cloneGo;
        }

        /// <summary>
        /// Gives the new component the original's state, as Unity's serialization does. A script's
        /// serialized fields (public or [SerializeField], of a type Unity serializes) are copied, arrays,
        /// lists and [Serializable] objects as copies of their own; its other fields keep the values its
        /// constructor gave them. The stand-ins' own components (engine and plug-ins) keep all their
        /// fields, each collection as a copy. References to objects inside the copied hierarchy point
        /// to their copies.
        /// </summary>
        static void CopyFields(Component original, Component copy, Dictionary<Object, Object> map)
        {
            for (var type = original.GetType(); type != typeof(Component); type = type.BaseType)
            {
                // Its coroutines belong to the original.
                if (type == typeof(MonoBehaviour)) continue;
                bool script = type.Assembly != typeof(Object).Assembly && type.Assembly.GetName().Name != "Plugins";
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (script && !IsSerialized(f)) continue;
                    var value = f.GetValue(original);
                    f.SetValue(copy, script ? CopySerialized(f.FieldType, value, map, 0) : CopyStandInField(value, map));
                }
            }
        }

        static object CopyStandInField(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o) return map.TryGetValue(o, out var mapped) ? mapped : o;
            if (value is Array array)
            {
                var copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++)
                    if (copy.GetValue(i) is Object e && map.TryGetValue(e, out var m)) copy.SetValue(m, i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (var e in list) copy.Add(e is Object eo && map.TryGetValue(eo, out var m) ? m : e);
                return copy;
            }
            if (value is IDictionary || (value != null && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(HashSet<>)))
                return Activator.CreateInstance(value.GetType(), value);
            return value;
        }

        /// <summary>Unity's rule: an instance field, not readonly or [NonSerialized], public or [SerializeField], of a type it serializes.</summary>
        static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || (f.Attributes & FieldAttributes.NotSerialized) != 0) return false;
            if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) return false;
            return IsSerializableType(f.FieldType, true);
        }

        /// <summary>
        /// Engine classes that are not Objects count as not serialized here, while Unity does
        /// serialize some of them, such as AnimationCurve and Gradient.
        /// </summary>
        static bool IsSerializableType(Type t, bool collectionAllowed)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return collectionAllowed && t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType(), false);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                return collectionAllowed && IsSerializableType(t.GetGenericArguments()[0], false);
            // The engine's own values: Vector3, Quaternion, Color, Rect and the rest.
            if (t.Assembly == typeof(Object).Assembly) return t.IsValueType;
            return !t.IsGenericType && !t.IsAbstract && !t.IsInterface && !typeof(Delegate).IsAssignableFrom(t)
                && t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace ?? "").StartsWith("System");
        }

        /// <summary>Unity stops serializing [Serializable] objects nested deeper than this.</summary>
        const int MaxSerializationDepth = 7;

        static object CopySerialized(Type type, object value, Dictionary<Object, Object> map, int depth)
        {
            // A null value stays null in the copy; Unity's copy of a null field of an array, List
            // or [Serializable] class type is a new empty array, empty list or default instance
            // instead.
            if (value == null) return null;
            if (value is Object o) return map.TryGetValue(o, out var mapped) ? mapped : o;
            if (type.IsPrimitive || type.IsEnum || value is string || type.Assembly == typeof(Object).Assembly) return value;
            if (type.IsArray)
            {
                var elementType = type.GetElementType();
                var array = (Array)value;
                var copy = Array.CreateInstance(elementType, array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(CopySerialized(elementType, array.GetValue(i), map, depth), i);
                return copy;
            }
            if (value is IList list)
            {
                var elementType = type.GetGenericArguments()[0];
                var copy = (IList)Activator.CreateInstance(type);
                foreach (var e in list) copy.Add(CopySerialized(elementType, e, map, depth));
                return copy;
            }
            if (depth >= MaxSerializationDepth) return null;
            var result = type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true)
                : RuntimeHelpers.GetUninitializedObject(type);
            for (var t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (IsSerialized(f)) f.SetValue(result, CopySerialized(f.FieldType, f.GetValue(value), map, depth + 1));
            return result;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
        }

        /// <summary>Active scene objects and components of the type (enabled or not), as Unity returns them.</summary>
        static Object[] FindObjectsOfType(Type type)
        {
            var result = new List<Object>();
            foreach (var go in PlayerLoop.SceneObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) result.Add(go);
                foreach (var c in go.components)
                    if (type.IsInstanceOfType(c)) result.Add(c);
            }
            return result.ToArray();
        }
    }

    [Flags]
    public enum HideFlags { HideInHierarchy = 1 }
}
