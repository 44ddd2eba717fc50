// Stand-in for the engine's Collision and ContactPoint (UnityEngine): one side's view of a contact with another collider.
using System;

namespace UnityEngine
{
    public struct ContactPoint
    {
        private Vector3 m_Point;

        internal ContactPoint(Vector3 point)
        {
            m_Point = point;
        }

        public Vector3 point { get { return m_Point; } }
    }

    // Describes the OTHER side of a contact, as seen by the object receiving OnCollisionEnter/Exit.
    public class Collision
    {
        private readonly Collider m_Collider;
        private readonly Rigidbody m_Rigidbody;
        private readonly Vector3 m_Impulse;
        private readonly ContactPoint[] m_Contacts;

        internal Collision(Collider other, Vector3 impulse, ContactPoint[] contacts)
        {
            m_Collider = other;
            m_Rigidbody = other == null ? null : other.attachedRigidbody;
            m_Impulse = impulse;
            m_Contacts = contacts ?? new ContactPoint[0];
        }

        public Collider collider { get { return m_Collider; } }
        public Transform transform { get { return m_Rigidbody != null ? m_Rigidbody.transform : (m_Collider == null ? null : m_Collider.transform); } }
        public Vector3 impulse { get { return m_Impulse; } }
        public ContactPoint[] contacts { get { return m_Contacts; } }
    }
}
