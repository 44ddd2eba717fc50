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

        // World-space axis-aligned box around the collider (lossy scale and rotation applied).
        public Bounds bounds
        {
            get { return ComputeWorldBounds(); }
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
            shapeBounds = ComputeWorldBounds();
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

        internal static float MaxAbs(Vector3 v)
        {
            return Math.Max(Math.Abs(v.x), Math.Max(Math.Abs(v.y), Math.Abs(v.z)));
        }

        // Nearest entry of the ray (unit direction) into this collider's current shape; a ray starting inside misses.
        internal bool IntersectRay(Vector3 origin, Vector3 direction, out float distance, out Vector3 normal)
        {
            Vector3 center;
            float radius;
            normal = Vector3.zero;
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
                normal = (origin + direction * distance - center).normalized;
                return true;
            }
            Bounds box = ComputeWorldBounds();
            if (box.Contains(origin) || !box.IntersectRay(origin, direction, out distance))
            {
                distance = 0f;
                return false;
            }
            Vector3 local = origin + direction * distance - box.center;
            Vector3 e = box.extents;
            float ax = e.x > 0f ? Math.Abs(local.x / e.x) : 0f;
            float ay = e.y > 0f ? Math.Abs(local.y / e.y) : 0f;
            float az = e.z > 0f ? Math.Abs(local.z / e.z) : 0f;
            if (ax >= ay && ax >= az)
            {
                normal = new Vector3(Math.Sign(local.x), 0f, 0f);
            }
            else if (ay >= az)
            {
                normal = new Vector3(0f, Math.Sign(local.y), 0f);
            }
            else
            {
                normal = new Vector3(0f, 0f, Math.Sign(local.z));
            }
            return true;
        }
    }
}
