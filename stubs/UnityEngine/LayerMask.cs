// Stand-in for UnityEngine's LayerMask (Unity engine): NameToLayer over a fixed table of the
// project's layers (Unity's built-ins plus the game's "HUD" and "NonTouchable").
using System.Collections.Generic;

namespace UnityEngine
{
    public struct LayerMask
    {
        static readonly Dictionary<string, int> layers = new Dictionary<string, int>
        {
            { "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 },
            { "HUD", 8 }, { "NonTouchable", 9 },
        };

        public static int NameToLayer(string layerName) { return layers.TryGetValue(layerName, out int i) ? i : -1; }
    }
}
