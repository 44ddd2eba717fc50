// Stand-in for the engine's Joint and SpringJoint (UnityEngine): a spring joint keeps its body within maxDistance of the connected anchor.
namespace UnityEngine
{
    public class Joint : Component
    {
        internal Rigidbody m_ConnectedBody;
        internal Vector3 m_Anchor;
        internal Vector3 m_ConnectedAnchor;

        public Rigidbody connectedBody
        {
            get { return m_ConnectedBody; }
            set { m_ConnectedBody = value; }
        }

        // Local to this joint's own body.
        public Vector3 anchor
        {
            get { return m_Anchor; }
            set { m_Anchor = value; }
        }

        // Local to the connected body, or a world point when there is no connected body.
        public Vector3 connectedAnchor
        {
            get { return m_ConnectedAnchor; }
            set { m_ConnectedAnchor = value; }
        }

        // The world point the joint holds on to; false when the connected body has been destroyed (detached).
        internal bool TryGetConnectedPoint(out Vector3 point)
        {
            if (ReferenceEquals(m_ConnectedBody, null))
            {
                point = m_ConnectedAnchor;
                return true;
            }
            if (m_ConnectedBody == null)
            {
                point = Vector3.zero;
                return false;
            }
            point = m_ConnectedBody.transform.TransformPoint(m_ConnectedAnchor);
            return true;
        }

        internal virtual void Constrain()
        {
        }
    }

    public class SpringJoint : Joint
    {
        internal float m_MaxDistance;

        public float maxDistance
        {
            get { return m_MaxDistance; }
            set { m_MaxDistance = value; }
        }

        // After the body moved: pulls it back onto the sphere of radius maxDistance around the connected point
        // and removes the outward part of its velocity.
        internal override void Constrain()
        {
            Rigidbody body = GetComponent<Rigidbody>();
            if (body == null || !body.movedThisStep)
            {
                return;
            }
            Vector3 target;
            if (!TryGetConnectedPoint(out target))
            {
                return;
            }
            Vector3 anchorWorld = transform.TransformPoint(m_Anchor);
            Vector3 offset = anchorWorld - target;
            float distance = offset.magnitude;
            if (distance <= m_MaxDistance || distance < 1E-06f)
            {
                return;
            }
            Vector3 outward = offset / distance;
            transform.position -= outward * (distance - m_MaxDistance);
            float outwardSpeed = Vector3.Dot(body.m_Velocity, outward);
            if (outwardSpeed > 0f)
            {
                body.m_Velocity -= outward * outwardSpeed;
            }
        }
    }
}
