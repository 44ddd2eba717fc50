// Stand-in for the engine's Shader (UnityEngine): a named asset and stable property ids.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();

        private Shader()
        {
        }

        static Shader()
        {
            Engine.Resetting += () => found.Clear();
        }

        public static int PropertyToID(string name)
        {
            return StableHash.Of(name);
        }

        // The same Shader object for the same name.
        public static Shader Find(string name)
        {
            Shader shader;
            if (!found.TryGetValue(name, out shader))
            {
                shader = new Shader();
                shader.name = name;
                found[name] = shader;
            }
            return shader;
        }
    }
}
