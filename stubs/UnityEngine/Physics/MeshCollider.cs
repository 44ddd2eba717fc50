// Stand-in for the engine's MeshCollider (UnityEngine): seen by the plain physics as the world box of its mesh's bounds.
namespace UnityEngine
{
    public class MeshCollider : Collider
    {
        internal Mesh m_SharedMesh;

        public Mesh sharedMesh
        {
            get { return m_SharedMesh; }
            set { m_SharedMesh = value; }
        }

        internal override Bounds ComputeWorldBounds()
        {
            if (m_SharedMesh == null)
            {
                return new Bounds(transform.position, Vector3.zero);
            }
            Bounds local = m_SharedMesh.bounds;
            return WorldBoxBounds(local.center, local.size);
        }
    }
}
