// Stand-in for the engine's SphereCollider (UnityEngine): a local sphere (center, radius) scaled by the largest lossy scale axis.
using System;

namespace UnityEngine
{
    public class SphereCollider : Collider
    {
        internal Vector3 m_Center = Vector3.zero;
        internal float m_Radius = 0.5f;

        // Local, unscaled.
        public float radius
        {
            get { return m_Radius; }
            set { m_Radius = value; }
        }

        internal override bool GetWorldSphere(out Vector3 worldCenter, out float worldRadius)
        {
            worldCenter = transform.TransformPoint(m_Center);
            worldRadius = m_Radius * MaxAbs(transform.lossyScale);
            return true;
        }

        internal override Bounds ComputeWorldBounds()
        {
            Vector3 c;
            float r;
            GetWorldSphere(out c, out r);
            return SphereBounds(c, r);
        }

        private static float MaxAbs(Vector3 v)
        {
            return Math.Max(Math.Abs(v.x), Math.Max(Math.Abs(v.y), Math.Abs(v.z)));
        }
    }
}
