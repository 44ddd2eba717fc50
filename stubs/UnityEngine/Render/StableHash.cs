// Stand-in helper for the engine's name hashes (Animator.StringToHash, Shader.PropertyToID): a stable 32-bit FNV-1a hash.
namespace UnityEngine
{
    internal static class StableHash
    {
        internal static int Of(string name)
        {
            uint hash = 2166136261;
            foreach (char c in name ?? string.Empty)
            {
                hash = (hash ^ c) * 16777619;
            }
            return unchecked((int)hash);
        }
    }
}
