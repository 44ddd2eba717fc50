// Stand-in for the engine's BoxCollider (UnityEngine): a local box (center, size), seen by the plain physics as its world box.
namespace UnityEngine
{
    public class BoxCollider : Collider
    {
        internal Vector3 m_Center = Vector3.zero;
        internal Vector3 m_Size = Vector3.one;

        public Vector3 center
        {
            get { return m_Center; }
            set { m_Center = value; }
        }

        // Local, unscaled.
        public Vector3 size
        {
            get { return m_Size; }
            set { m_Size = value; }
        }

        internal override Bounds ComputeWorldBounds()
        {
            return WorldBoxBounds(m_Center, m_Size);
        }
    }
}
