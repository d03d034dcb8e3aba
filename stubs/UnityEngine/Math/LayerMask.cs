// Stand-in for the Unity engine: LayerMask (a bit mask over a fixed table of layer names).
using System.Collections.Generic;

namespace UnityEngine
{
    public struct LayerMask
    {
        // Layer number to name. Unity's built-in layers; the rest can be named by the engine stand-in.
        internal static readonly Dictionary<int, string> LayerNames = new Dictionary<int, string>
        {
            { 0, "Default" },
            { 1, "TransparentFX" },
            { 2, "Ignore Raycast" },
            { 4, "Water" },
            { 5, "UI" },
        };

        private int m_Mask;

        public int value { get { return m_Mask; } set { m_Mask = value; } }

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }

        public static implicit operator LayerMask(int intVal)
        {
            LayerMask mask;
            mask.m_Mask = intVal;
            return mask;
        }

        public static string LayerToName(int layer)
        {
            string name;
            return LayerNames.TryGetValue(layer, out name) ? name : "";
        }

        public static int NameToLayer(string layerName)
        {
            if (layerName == null) return -1;
            foreach (KeyValuePair<int, string> pair in LayerNames)
                if (pair.Value == layerName) return pair.Key;
            return -1;
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            if (layerNames == null) return mask;
            foreach (string name in layerNames)
            {
                int layer = NameToLayer(name);
                if (layer != -1) mask |= 1 << layer;
            }
            return mask;
        }
    }
}
