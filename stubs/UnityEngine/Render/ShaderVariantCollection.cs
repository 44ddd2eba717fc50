// Stand-in for the engine's ShaderVariantCollection (UnityEngine): a set of variants whose warm-up compiles nothing.
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public sealed class ShaderVariantCollection : Object
    {
        private readonly List<ShaderVariant> variants = new List<ShaderVariant>();

        public struct ShaderVariant
        {
            public Shader shader;
            public PassType passType;
            public string[] keywords;

            /// <summary>
            /// Any shader, pass type and keywords are accepted here, whereas the engine's
            /// constructor throws when the shader is null or has no such pass or variant.
            /// </summary>
            public ShaderVariant(Shader shader, PassType passType, params string[] keywords)
            {
                this.shader = shader;
                this.passType = passType;
                this.keywords = keywords ?? new string[0];
            }

            internal bool SameAs(ShaderVariant other)
            {
                string[] mine = keywords ?? new string[0];
                string[] theirs = other.keywords ?? new string[0];
                if (shader != other.shader || passType != other.passType || mine.Length != theirs.Length)
                {
                    return false;
                }
                for (int i = 0; i < mine.Length; i++)
                {
                    if (mine[i] != theirs[i])
                    {
                        return false;
                    }
                }
                return true;
            }
        }
        // False when the variant is already in the collection.
        public bool Add(ShaderVariant variant)
        {
            if (Contains(variant))
            {
                return false;
            }
            variants.Add(variant);
            return true;
        }

        public bool Contains(ShaderVariant variant)
        {
            return variants.Exists(v => v.SameAs(variant));
        }

        public void Clear()
        {
            variants.Clear();
        }

        public void WarmUp()
        {
        }
    }
}
