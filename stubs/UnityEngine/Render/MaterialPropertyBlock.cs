// Stand-in for the engine's MaterialPropertyBlock (UnityEngine): per-renderer float overrides by property id.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class MaterialPropertyBlock
    {
        private readonly Dictionary<int, float> floats = new Dictionary<int, float>();

        public bool isEmpty { get { return floats.Count == 0; } }

        public void SetFloat(string name, float value) { SetFloat(Shader.PropertyToID(name), value); }
        public void SetFloat(int nameID, float value) { floats[nameID] = value; }
        public float GetFloat(string name) { return GetFloat(Shader.PropertyToID(name)); }
        public float GetFloat(int nameID) { float value; return floats.TryGetValue(nameID, out value) ? value : 0f; }

        public void Clear()
        {
            floats.Clear();
        }

        internal void CopyFrom(MaterialPropertyBlock source)
        {
            if (source == this)
            {
                return;
            }
            floats.Clear();
            foreach (KeyValuePair<int, float> entry in source.floats)
            {
                floats[entry.Key] = entry.Value;
            }
        }
    }
}
