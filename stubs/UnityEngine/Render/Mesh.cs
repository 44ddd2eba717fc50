// Stand-in for the engine's Mesh and MeshFilter (UnityEngine): vertex and triangle data with bounds, nothing drawn.
using System;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        private Vector3[] m_Vertices = new Vector3[0];
        private int[] m_Triangles = new int[0];
        private Bounds m_Bounds;

        public Mesh()
        {
        }

        internal Mesh(Mesh source)
        {
            name = source.name;
            m_Vertices = (Vector3[])source.m_Vertices.Clone();
            m_Triangles = (int[])source.m_Triangles.Clone();
            m_Bounds = source.m_Bounds;
        }

        // Setting the vertices recomputes the bounds.
        public Vector3[] vertices
        {
            get { return (Vector3[])m_Vertices.Clone(); }
            set
            {
                m_Vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone();
                RecalculateBounds();
            }
        }

        public int[] triangles
        {
            get { return (int[])m_Triangles.Clone(); }
            set
            {
                int[] triangles = value ?? new int[0];
                // Only the index range is checked here; the engine also rejects an index count
                // that is not a multiple of 3, which this stub accepts.
                foreach (int index in triangles)
                {
                    if (index < 0 || index >= m_Vertices.Length)
                    {
                        Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices.");
                        return;
                    }
                }
                m_Triangles = (int[])triangles.Clone();
                RecalculateBounds();
            }
        }

        public Bounds bounds { get { return m_Bounds; } set { m_Bounds = value; } }

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0)
            {
                m_Bounds = new Bounds(Vector3.zero, Vector3.zero);
                return;
            }
            Bounds b = new Bounds(m_Vertices[0], Vector3.zero);
            foreach (Vector3 v in m_Vertices)
            {
                b.Encapsulate(v);
            }
            m_Bounds = b;
        }
    }

    public class MeshFilter : Component
    {
        private Mesh m_Mesh;
        [NonSerialized] private Mesh ownCopy;

        public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; } }

        // This filter's own copy of its mesh, made on first access.
        public Mesh mesh
        {
            get
            {
                if (m_Mesh != null && m_Mesh != ownCopy)
                {
                    ownCopy = new Mesh(m_Mesh);
                    ownCopy.name = m_Mesh.name + " Instance";
                    m_Mesh = ownCopy;
                }
                return m_Mesh;
            }
            set { m_Mesh = value; }
        }
    }
}
