// Stand-in for the engine's Renderer (UnityEngine): keeps its materials and property block, draws nothing.
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Renderer : Component
    {
        private bool m_Enabled = true;
        private Material[] m_Materials = new Material[0];
        private ShadowCastingMode m_ShadowCastingMode = ShadowCastingMode.On;
        // Copies made by .material/.materials for this renderer only; a clone makes its own again.
        [NonSerialized] private List<Material> ownCopies = new List<Material>();
        [NonSerialized] private MaterialPropertyBlock propertyBlock = new MaterialPropertyBlock();

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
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

        public Material[] sharedMaterials
        {
            get { return (Material[])m_Materials.Clone(); }
            set { m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); }
        }

        // The renderer's own copy of its first material, made on first access.
        public Material material
        {
            get { return OwnCopy(0); }
            set { sharedMaterial = value; }
        }

        public Material[] materials
        {
            get
            {
                for (int i = 0; i < m_Materials.Length; i++)
                {
                    OwnCopy(i);
                }
                return sharedMaterials;
            }
            set { sharedMaterials = value; }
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

        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            propertyBlock.CopyFrom(properties);
        }

        public void GetPropertyBlock(MaterialPropertyBlock dest)
        {
            dest.CopyFrom(propertyBlock);
        }
    }
}
