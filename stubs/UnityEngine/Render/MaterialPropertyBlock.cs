// Stand-in for the engine's MaterialPropertyBlock (UnityEngine): per-renderer float overrides by property id.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class MaterialPropertyBlock
    {
        private readonly Dictionary<int, float> floats = new Dictionary<int, float>();
        public void SetFloat(int nameID, float value) { floats[nameID] = value; }
    }
}
