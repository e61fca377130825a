// Stand-in for Unity's LayerMask: a layer bit mask and the project's named layers. The numbers are
// this project's layer settings, the same ones EW_CONST uses (player 8, enemy 10, plane 16).
using System.Collections.Generic;

namespace UnityEngine
{
    public struct LayerMask
    {
        static readonly Dictionary<string, int> layers = new Dictionary<string, int>
        {
            { "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 },
            { "player", 8 }, { "enemy", 10 }, { "plane", 16 }, { "LOD_low", 17 }, { "LOD_high", 18 },
        };

        public int value;

        public static implicit operator int(LayerMask mask) { return mask.value; }
        public static implicit operator LayerMask(int intVal) { LayerMask m; m.value = intVal; return m; }

        // -1 for a name that is no layer, as in Unity.
        public static int NameToLayer(string layerName)
        {
            int layer;
            return layerName != null && layers.TryGetValue(layerName, out layer) ? layer : -1;
        }
    }
}
