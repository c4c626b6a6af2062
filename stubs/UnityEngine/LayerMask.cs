// Stand-in for Unity's LayerMask: NameToLayer over a fixed layer table.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct LayerMask
    {
        static readonly Dictionary<string, int> layers = new Dictionary<string, int> { { "Default", 0 }, { "UI", 5 }, { "NGUI", 8 }, { "CircuitBoard", 9 } };

        // A name outside the table gets a number from its letters (the same on every run).
        public static int NameToLayer(string layerName)
        {
            if (layers.TryGetValue(layerName, out int layer)) return layer;
            int h = 0;
            foreach (char c in layerName) h = (h * 31 + c) & 0xffff;
            return 10 + h % 22;
        }
    }
}
