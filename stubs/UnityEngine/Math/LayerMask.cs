// Stand-in for UnityEngine.LayerMask (Unity engine): the members the game's scripts call.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct LayerMask
    {
        // Layer names by index. Starts with Unity's built-in layers; the host adds the project's
        // own layers here.
        internal static readonly Dictionary<string, int> layersByName = new Dictionary<string, int>
        {
            { "Default", 0 },
            { "TransparentFX", 1 },
            { "Ignore Raycast", 2 },
            { "Water", 4 },
            { "UI", 5 },
        };

        private int m_Mask;

        public int value
        {
            get { return m_Mask; }
            set { m_Mask = value; }
        }

        public static implicit operator int(LayerMask mask)
        {
            return mask.m_Mask;
        }

        public static implicit operator LayerMask(int intVal)
        {
            LayerMask mask;
            mask.m_Mask = intVal;
            return mask;
        }

        // Layer index for a name, or -1 if no layer has that name.
        public static int NameToLayer(string layerName)
        {
            int layer;
            if (layerName != null && layersByName.TryGetValue(layerName, out layer))
                return layer;
            return -1;
        }
    }
}
