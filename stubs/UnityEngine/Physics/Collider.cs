// Stand-in for the engine's Collider (UnityEngine): an enabled flag, a trigger flag and a world-space shape for the plain physics.
using System;

namespace UnityEngine
{
    public class Collider : Component
    {
        internal bool m_Enabled = true;
        internal bool m_IsTrigger;

        // World shape cached by Physics for the current step.
        [NonSerialized] internal Bounds shapeBounds;
        [NonSerialized] internal bool shapeIsSphere;
        [NonSerialized] internal Vector3 shapeCenter;
        [NonSerialized] internal float shapeRadius;
        [NonSerialized] internal Rigidbody shapeBody;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        public bool isTrigger
        {
            get { return m_IsTrigger; }
            set { m_IsTrigger = value; }
        }

        // The rigidbody on this object or the nearest parent that has one.
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody rb = t.GetComponent<Rigidbody>();
                    if (rb != null)
                    {
                        return rb;
                    }
                }
                return null;
            }
        }

        // World-space axis-aligned box around the collider (lossy scale and rotation applied);
        // empty while the collider is disabled or its object inactive.
        public Bounds bounds
        {
            get { return Participates ? ComputeWorldBounds() : new Bounds(Vector3.zero, Vector3.zero); }
        }

        internal virtual Bounds ComputeWorldBounds()
        {
            return new Bounds(transform.position, Vector3.zero);
        }

        // A sphere collider fills this in; the other shapes are their world boxes.
        internal virtual bool GetWorldSphere(out Vector3 center, out float radius)
        {
            center = Vector3.zero;
            radius = 0f;
            return false;
        }

        internal bool Participates
        {
            get { return !destroyed && m_Enabled && gameObject != null && gameObject.activeInHierarchy; }
        }

        internal void RefreshShape()
        {
            shapeIsSphere = GetWorldSphere(out shapeCenter, out shapeRadius);
            shapeBounds = shapeIsSphere ? SphereBounds(shapeCenter, shapeRadius) : ComputeWorldBounds();
        }

        // World box around a world sphere.
        internal static Bounds SphereBounds(Vector3 center, float radius)
        {
            return new Bounds(center, new Vector3(radius, radius, radius) * 2f);
        }

        // World box of the local box (center, size) under this transform.
        internal Bounds WorldBoxBounds(Vector3 center, Vector3 size)
        {
            Vector3 half = size * 0.5f;
            Bounds b = new Bounds(transform.TransformPoint(center), Vector3.zero);
            for (int i = 0; i < 8; i++)
            {
                Vector3 corner = new Vector3((i & 1) == 0 ? -half.x : half.x, (i & 2) == 0 ? -half.y : half.y, (i & 4) == 0 ? -half.z : half.z);
                b.Encapsulate(transform.TransformPoint(center + corner));
            }
            return b;
        }

        // Nearest entry of the ray (unit direction) into this collider's current shape; a ray starting inside misses.
        internal bool IntersectRay(Vector3 origin, Vector3 direction, out float distance)
        {
            Vector3 center;
            float radius;
            if (GetWorldSphere(out center, out radius))
            {
                Vector3 m = origin - center;
                float c = Vector3.Dot(m, m) - radius * radius;
                float b = Vector3.Dot(m, direction);
                distance = 0f;
                if (c <= 0f || b > 0f)
                {
                    return false;
                }
                float disc = b * b - c;
                if (disc < 0f)
                {
                    return false;
                }
                distance = -b - (float)Math.Sqrt(disc);
                return true;
            }
            Bounds box = ComputeWorldBounds();
            if (box.Contains(origin) || !box.IntersectRay(origin, direction, out distance))
            {
                distance = 0f;
                return false;
            }
            return true;
        }
    }
}
