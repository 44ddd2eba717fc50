// Stand-in for the engine's RaycastHit (UnityEngine): what a Physics.Raycast hit.
namespace UnityEngine
{
    public struct RaycastHit
    {
        private Collider m_Collider;

        internal RaycastHit(Collider collider)
        {
            m_Collider = collider;
        }

        public Collider collider { get { return m_Collider; } }
    }
}
