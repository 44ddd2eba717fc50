// Stand-in for the engine's Renderer (UnityEngine): keeps its materials, draws nothing.
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material[] m_Materials = new Material[0];
        private ShadowCastingMode m_ShadowCastingMode = ShadowCastingMode.On;
        // Copies made by .material/.materials for this renderer only; a clone makes its own again.
        [NonSerialized] private List<Material> ownCopies = new List<Material>();
        public ShadowCastingMode shadowCastingMode { get { return m_ShadowCastingMode; } set { m_ShadowCastingMode = value; } }

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set
            {
                if (m_Materials.Length == 0)
                {
                    m_Materials = new Material[1];
                }
                m_Materials[0] = value;
            }
        }

        // The renderer's own copy of its first material, made on first access.
        public Material material
        {
            get { return OwnCopy(0); }
            set { sharedMaterial = value; }
        }

        private Material OwnCopy(int index)
        {
            if (index >= m_Materials.Length || m_Materials[index] == null)
            {
                return null;
            }
            Material shared = m_Materials[index];
            if (!ownCopies.Contains(shared))
            {
                Material copy = new Material(shared);
                copy.name = shared.name + " (Instance)";
                m_Materials[index] = copy;
                ownCopies.Add(copy);
            }
            return m_Materials[index];
        }

        // Nothing is drawn, so the block is not kept.
        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
        }
    }
}
