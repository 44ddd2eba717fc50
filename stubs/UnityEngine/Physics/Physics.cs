// Stand-in for the engine's Physics (UnityEngine): gravity, raycasts against collider shapes, and a plain fixed step
// (integration, spring joints, overlap contacts with Enter/Stay/Exit messages, stop-and-sleep on impact).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;

        // Penetration deeper than Slop makes a contact; a tracked contact lasts while the gap stays within Skin.
        internal const float Slop = 1E-04f;
        internal const float Skin = 2E-03f;
        private const int BisectSteps = 16;

        private static readonly Vector3 defaultGravity = new Vector3(0f, -9.81f, 0f);

        private static Vector3 s_Gravity = defaultGravity;
        private static readonly Dictionary<long, ContactPair> pairs = new Dictionary<long, ContactPair>();

        // Scratch buffers of one Simulate call, cleared before use. Simulate runs no game code until it delivers its
        // messages at the very end, and is only called by the frame loop, so it never re-enters while they are in use.
        private static readonly List<Collider> s_Colliders = new List<Collider>();
        private static readonly Dictionary<Rigidbody, List<Collider>> s_BodyColliders = new Dictionary<Rigidbody, List<Collider>>();
        private static readonly List<List<Collider>> s_OwnPool = new List<List<Collider>>();
        private static readonly List<Rigidbody> s_Moving = new List<Rigidbody>();
        private static readonly List<Message> s_Messages = new List<Message>();
        private static readonly HashSet<long> s_Fresh = new HashSet<long>();
        private static readonly List<long> s_Ended = new List<long>();
        private static readonly List<Collider> s_SolidOwn = new List<Collider>();
        private static readonly List<Collider> s_Blockers = new List<Collider>();

        static Physics()
        {
            Engine.Resetting += ResetForHost;
        }

        public static Vector3 gravity
        {
            get { return s_Gravity; }
            set { s_Gravity = value; }
        }

        internal static void ResetForHost()
        {
            s_Gravity = defaultGravity;
            pairs.Clear();
        }

        /// <summary>
        /// Unity has many more queries, such as Raycast with a Ray, a QueryTriggerInteraction or
        /// defaulted distance and mask, RaycastAll, SphereCast and the Overlap calls; this stub has
        /// only these two Raycast overloads.
        /// </summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance)
        {
            RaycastHit hit;
            return Raycast(origin, direction, out hit, maxDistance, DefaultRaycastLayers);
        }

        // Nearest hit within maxDistance among enabled colliders of active objects on the masked layers.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            float length = direction.magnitude;
            if (length < 1E-06f || maxDistance < 0f)
            {
                return false;
            }
            Vector3 dir = direction / length;
            bool found = false;
            float best = maxDistance;
            foreach (Collider c in Object.AllLive<Collider>())
            {
                if (!c.Participates || (layerMask & (1 << c.gameObject.layer)) == 0)
                {
                    continue;
                }
                float distance;
                if (c.IntersectRay(origin, dir, out distance) && distance <= best)
                {
                    best = distance;
                    hitInfo = new RaycastHit(c);
                    found = true;
                }
            }
            return found;
        }

        // ---- The fixed step ----

        private sealed class ContactPair
        {
            public Collider a;
            public Collider b;
            public bool trigger;
        }

        private struct Message
        {
            public Collider receiver;
            public string method;
            public object arg;
        }

        // Called by the frame loop after each FixedUpdate pass.
        internal static void Simulate(float dt)
        {
            if (dt <= 0f)
            {
                return;
            }

            List<Collider> colliders = s_Colliders;
            Dictionary<Rigidbody, List<Collider>> bodyColliders = s_BodyColliders;
            List<Rigidbody> moving = s_Moving;
            List<Message> messages = s_Messages;
            HashSet<long> fresh = s_Fresh;
            List<long> ended = s_Ended;
            colliders.Clear();
            bodyColliders.Clear();
            moving.Clear();
            messages.Clear();
            fresh.Clear();
            ended.Clear();
            int pooled = 0;
            foreach (Collider c in Object.AllLive<Collider>())
            {
                if (!c.Participates)
                {
                    continue;
                }
                c.shapeBody = c.attachedRigidbody;
                c.RefreshShape();
                colliders.Add(c);
                if (c.shapeBody != null)
                {
                    List<Collider> own;
                    if (!bodyColliders.TryGetValue(c.shapeBody, out own))
                    {
                        if (pooled == s_OwnPool.Count)
                        {
                            s_OwnPool.Add(new List<Collider>());
                        }
                        own = s_OwnPool[pooled++];
                        own.Clear();
                        bodyColliders.Add(c.shapeBody, own);
                    }
                    own.Add(c);
                }
            }

            // 1. Move awake, non-kinematic bodies of active objects.
            foreach (Rigidbody rb in Object.AllLive<Rigidbody>())
            {
                rb.movedThisStep = false;
                if (!rb.gameObject.activeInHierarchy)
                {
                    // An inactive body comes back awake, as the engine re-creates it on activation.
                    rb.sleeping = false;
                    rb.ClearForces();
                    continue;
                }
                // Unity also puts an awake body to sleep once its energy stays below the sleep
                // threshold; in this step, sleeping is set to true only when StopIfBlocked stops a
                // body.
                if (rb.m_IsKinematic || rb.sleeping)
                {
                    rb.ClearForces();
                    // A kinematic body moved by its transform since the last step meets the triggers it now overlaps.
                    // (A sleeping body keeps its pose too: it is compared if the body is made kinematic later.)
                    Transform t = rb.transform;
                    Vector3 position = t.position;
                    Quaternion rotation = t.rotation;
                    rb.movedByTransform = rb.m_IsKinematic && (position != rb.previousPosition || rotation != rb.previousRotation);
                    rb.previousPosition = position;
                    rb.previousRotation = rotation;
                    continue;
                }
                List<Collider> own;
                bodyColliders.TryGetValue(rb, out own);
                rb.Integrate(dt, InertiaPerMass(own));
                moving.Add(rb);
            }

            // 2. Spring joints pull their bodies back within reach.
            foreach (Joint joint in Object.AllLive<Joint>())
            {
                if (joint.gameObject.activeInHierarchy)
                {
                    joint.Constrain();
                }
            }

            foreach (Rigidbody rb in moving)
            {
                RefreshShapes(rb, bodyColliders);
            }

            // 3. New contacts: pairs with at least one side on a moving body.
            for (int i = 0; i < colliders.Count; i++)
            {
                Collider a = colliders[i];
                bool aMoving = a.shapeBody != null && a.shapeBody.movedThisStep;
                bool aShifted = Shifted(a);
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider b = colliders[j];
                    bool bMoving = b.shapeBody != null && b.shapeBody.movedThisStep;
                    if (!aMoving && !bMoving && !((a.m_IsTrigger || b.m_IsTrigger) && (aShifted || Shifted(b))))
                    {
                        continue;
                    }
                    if (a.shapeBody != null && a.shapeBody == b.shapeBody)
                    {
                        continue;
                    }
                    // Unity skips pairs whose layers are set not to collide and pairs named in
                    // Physics.IgnoreCollision; this stub filters on neither, so any two colliders
                    // on different bodies can make a contact.
                    long key = Key(a, b);
                    if (pairs.ContainsKey(key))
                    {
                        continue;
                    }
                    Vector3 point;
                    Vector3 normal;
                    float separation = Separation(a, b, out point, out normal);
                    if (separation >= -Slop)
                    {
                        continue;
                    }
                    ContactPair pair = new ContactPair();
                    pair.a = a;
                    pair.b = b;
                    pair.trigger = a.m_IsTrigger || b.m_IsTrigger;
                    pairs.Add(key, pair);
                    fresh.Add(key);
                    if (pair.trigger)
                    {
                        AddBoth(messages, "OnTriggerEnter", a, b, b, a);
                    }
                    else
                    {
                        AddCollisionMessages(messages, "OnCollisionEnter", a, b, point);
                    }
                }
            }

            // 4. Bodies that ran into a solid collider go back to their last free pose, stopped and asleep.
            foreach (Rigidbody rb in moving)
            {
                // Unity resolves contacts with impulses, friction and bounce, and the bodies keep
                // moving; this stub instead puts a blocked body back along its step and leaves it
                // with no velocity and asleep.
                StopIfBlocked(rb, colliders, bodyColliders);
            }

            // 5. Tracked pairs: Stay while they still touch, Exit when they part or a side is gone.
            foreach (KeyValuePair<long, ContactPair> entry in pairs)
            {
                if (fresh.Contains(entry.Key))
                {
                    continue;
                }
                ContactPair pair = entry.Value;
                bool alive = pair.a.Participates && pair.b.Participates
                    && pair.trigger == (pair.a.m_IsTrigger || pair.b.m_IsTrigger);
                Vector3 point = Vector3.zero;
                Vector3 normal = Vector3.zero;
                float separation = 0f;
                if (alive)
                {
                    separation = Separation(pair.a, pair.b, out point, out normal);
                    alive = separation <= Skin;
                }
                if (alive)
                {
                    // Unity also sends OnCollisionStay every step while a solid pair touches; this
                    // stub sends a Stay message only for trigger pairs.
                    if (pair.trigger)
                    {
                        AddBoth(messages, "OnTriggerStay", pair.a, pair.b, pair.b, pair.a);
                    }
                    continue;
                }
                ended.Add(entry.Key);
                if (pair.trigger)
                {
                    AddBoth(messages, "OnTriggerExit", pair.a, pair.b, pair.b, pair.a);
                }
                else
                {
                    if (point == Vector3.zero && normal == Vector3.zero)
                    {
                        point = (pair.a.shapeBounds.center + pair.b.shapeBounds.center) * 0.5f;
                    }
                    AddCollisionMessages(messages, "OnCollisionExit", pair.a, pair.b, point);
                }
                // Whatever rested on the other side may fall now.
                WakeBody(pair.a);
                WakeBody(pair.b);
            }
            foreach (long key in ended)
            {
                pairs.Remove(key);
            }

            // 6. Deliver to the collider's object and, when different, to its rigidbody's object.
            foreach (Message m in messages)
            {
                Deliver(m);
            }
        }

        private static long Key(Collider a, Collider b)
        {
            long lo = Math.Min(a.instanceId, b.instanceId);
            long hi = Math.Max(a.instanceId, b.instanceId);
            return (hi << 32) | (uint)lo;
        }

        private static bool Shifted(Collider c)
        {
            return c.shapeBody != null && c.shapeBody.movedByTransform;
        }

        private static void RefreshShapes(Rigidbody rb, Dictionary<Rigidbody, List<Collider>> bodyColliders)
        {
            List<Collider> own;
            if (bodyColliders.TryGetValue(rb, out own))
            {
                foreach (Collider c in own)
                {
                    c.RefreshShape();
                }
            }
        }

        // Scalar moment of inertia over mass, as for solid boxes of the body's collider sizes.
        private static float InertiaPerMass(List<Collider> own)
        {
            // Unity derives a per-axis inertia tensor, with its own rotation, from the collider
            // shapes; this stub uses one scalar for every axis, taken from the box around all of
            // the body's colliders, and 0.1 when the body has none.
            if (own == null || own.Count == 0)
            {
                return 0.1f;
            }
            Bounds all = own[0].shapeBounds;
            for (int i = 1; i < own.Count; i++)
            {
                all.Encapsulate(own[i].shapeBounds);
            }
            return all.extents.sqrMagnitude * 2f / 9f;
        }

        private static void WakeBody(Collider c)
        {
            Rigidbody rb = c.shapeBody;
            if (rb != null && !rb.m_IsKinematic)
            {
                rb.WakeUp();
            }
        }

        private static void AddBoth(List<Message> messages, string method, Collider receiverA, object argA, Collider receiverB, object argB)
        {
            Message m = new Message();
            m.receiver = receiverA;
            m.method = method;
            m.arg = argA;
            messages.Add(m);
            m.receiver = receiverB;
            m.arg = argB;
            messages.Add(m);
        }

        // Each side gets a Collision describing the other: impulse = relative velocity times the reduced mass.
        private static void AddCollisionMessages(List<Message> messages, string method, Collider a, Collider b, Vector3 point)
        {
            Vector3 va = VelocityOf(a);
            Vector3 vb = VelocityOf(b);
            float ma = MassOf(a);
            float mb = MassOf(b);
            float reduced;
            if (float.IsPositiveInfinity(ma) && float.IsPositiveInfinity(mb))
            {
                reduced = 0f;
            }
            else if (float.IsPositiveInfinity(ma))
            {
                reduced = mb;
            }
            else if (float.IsPositiveInfinity(mb))
            {
                reduced = ma;
            }
            else
            {
                reduced = ma * mb / (ma + mb);
            }
            // Unity's Collision.impulse is the total impulse its solver applied to the contact,
            // and its contacts carry a normal and a separation; here the impulse is an estimate
            // from relative velocity and reduced mass, and there is a single point with no normal.
            Vector3 impulseForA = (vb - va) * reduced;
            Collision forA = new Collision(b, impulseForA, new[] { new ContactPoint(point) });
            Collision forB = new Collision(a, -impulseForA, new[] { new ContactPoint(point) });
            AddBoth(messages, method, a, forA, b, forB);
        }

        private static Vector3 VelocityOf(Collider c)
        {
            Rigidbody rb = c.shapeBody;
            return rb == null || rb.m_IsKinematic ? Vector3.zero : rb.m_Velocity;
        }

        // Static and kinematic sides count as infinitely heavy.
        private static float MassOf(Collider c)
        {
            Rigidbody rb = c.shapeBody;
            return rb == null || rb.m_IsKinematic ? float.PositiveInfinity : rb.m_Mass;
        }

        private static void Deliver(Message m)
        {
            Collider c = m.receiver;
            if (c == null)
            {
                return;
            }
            GameObject own = c.gameObject;
            own.SendMessageToScripts(m.method, m.arg);
            Rigidbody rb = c.shapeBody;
            if (rb != null && rb.gameObject != own)
            {
                rb.gameObject.SendMessageToScripts(m.method, m.arg);
            }
        }

        // A moving body penetrating a solid collider that it did not already penetrate before the step is put
        // back to the latest free pose along its step, with zero velocity, asleep.
        private static void StopIfBlocked(Rigidbody rb, List<Collider> colliders, Dictionary<Rigidbody, List<Collider>> bodyColliders)
        {
            List<Collider> own;
            if (!bodyColliders.TryGetValue(rb, out own))
            {
                return;
            }
            List<Collider> solidOwn = s_SolidOwn;
            List<Collider> blockers = s_Blockers;
            solidOwn.Clear();
            blockers.Clear();
            foreach (Collider c in own)
            {
                if (!c.m_IsTrigger)
                {
                    solidOwn.Add(c);
                }
            }
            if (solidOwn.Count == 0)
            {
                return;
            }
            foreach (Collider other in colliders)
            {
                if (!other.m_IsTrigger && other.shapeBody != rb && Penetrates(solidOwn, other))
                {
                    blockers.Add(other);
                }
            }
            if (blockers.Count == 0)
            {
                return;
            }

            Transform t = rb.transform;
            Vector3 endPosition = t.position;
            Quaternion endRotation = t.rotation;
            rb.SetStepPose(endPosition, endRotation, 0f);
            RefreshShapes(rb, bodyColliders);
            blockers.RemoveAll(other => Penetrates(solidOwn, other));
            if (blockers.Count == 0)
            {
                // It was already inside them before the step: let it move on.
                t.SetPositionAndRotation(endPosition, endRotation);
                RefreshShapes(rb, bodyColliders);
                return;
            }

            float free = LastFree(fraction =>
            {
                rb.SetStepPose(endPosition, endRotation, fraction);
                RefreshShapes(rb, bodyColliders);
                return blockers.Exists(other => Penetrates(solidOwn, other));
            });
            rb.SetStepPose(endPosition, endRotation, free);
            RefreshShapes(rb, bodyColliders);
            rb.m_Velocity = Vector3.zero;
            rb.m_AngularVelocity = Vector3.zero;
            rb.sleeping = true;
        }

        // Bisects the fraction of a move in 0..1: the last fraction found free, given whether a fraction is blocked
        // (1 blocked, 0 free). Calls blockedAt BisectSteps times, in order.
        internal static float LastFree(Func<float, bool> blockedAt)
        {
            float free = 0f;
            float blocked = 1f;
            for (int i = 0; i < BisectSteps; i++)
            {
                float mid = (free + blocked) * 0.5f;
                if (blockedAt(mid))
                {
                    blocked = mid;
                }
                else
                {
                    free = mid;
                }
            }
            return free;
        }

        private static bool Penetrates(List<Collider> own, Collider other)
        {
            foreach (Collider c in own)
            {
                if (Penetrates(c, other))
                {
                    return true;
                }
            }
            return false;
        }

        // True when the cached shapes overlap by more than Slop.
        internal static bool Penetrates(Collider a, Collider b)
        {
            Vector3 point;
            Vector3 normal;
            return Separation(a, b, out point, out normal) < -Slop;
        }

        // Signed gap between two cached shapes (negative when they overlap), a contact point between them and the
        // unit normal from a towards b. Spheres are exact; other shapes are their world boxes.
        internal static float Separation(Collider a, Collider b, out Vector3 point, out Vector3 normalAtoB)
        {
            if (a.shapeIsSphere && b.shapeIsSphere)
            {
                Vector3 d = b.shapeCenter - a.shapeCenter;
                float distance = d.magnitude;
                normalAtoB = distance > 1E-06f ? d / distance : Vector3.up;
                float separation = distance - a.shapeRadius - b.shapeRadius;
                point = a.shapeCenter + normalAtoB * (a.shapeRadius + separation * 0.5f);
                return separation;
            }
            if (a.shapeIsSphere)
            {
                return SphereBox(a.shapeCenter, a.shapeRadius, b.shapeBounds, out point, out normalAtoB);
            }
            if (b.shapeIsSphere)
            {
                float separation = SphereBox(b.shapeCenter, b.shapeRadius, a.shapeBounds, out point, out normalAtoB);
                normalAtoB = -normalAtoB;
                return separation;
            }
            // Unity tests rotated boxes, capsules and meshes by their real shapes; here any shape
            // other than a sphere collides as the axis-aligned box around it, so a rotated or
            // rounded shape reaches further than it really does.
            return BoxBox(a.shapeBounds, b.shapeBounds, out point, out normalAtoB);
        }

        private static float SphereBox(Vector3 center, float radius, Bounds box, out Vector3 point, out Vector3 normalSphereToBox)
        {
            Vector3 closest = box.ClosestPoint(center);
            Vector3 d = closest - center;
            float distance = d.magnitude;
            if (distance > 1E-06f)
            {
                point = closest;
                normalSphereToBox = d / distance;
                return distance - radius;
            }
            // Centre inside the box: the way out is through the nearest face.
            Vector3 lo = box.min;
            Vector3 hi = box.max;
            float depth = float.PositiveInfinity;
            normalSphereToBox = Vector3.up;
            for (int i = 0; i < 3; i++)
            {
                Vector3 axis = Vector3.zero;
                axis[i] = 1f;
                if (center[i] - lo[i] < depth)
                {
                    depth = center[i] - lo[i];
                    normalSphereToBox = axis;
                }
                if (hi[i] - center[i] < depth)
                {
                    depth = hi[i] - center[i];
                    normalSphereToBox = -axis;
                }
            }
            point = center;
            return -(depth + radius);
        }

        private static float BoxBox(Bounds a, Bounds b, out Vector3 point, out Vector3 normalAtoB)
        {
            Vector3 aLo = a.min;
            Vector3 aHi = a.max;
            Vector3 bLo = b.min;
            Vector3 bHi = b.max;
            float separation = float.NegativeInfinity;
            normalAtoB = Vector3.up;
            point = Vector3.zero;
            for (int i = 0; i < 3; i++)
            {
                float gap = Math.Max(bLo[i] - aHi[i], aLo[i] - bHi[i]);
                if (gap > separation)
                {
                    separation = gap;
                    Vector3 axis = Vector3.zero;
                    axis[i] = b.center[i] >= a.center[i] ? 1f : -1f;
                    normalAtoB = axis;
                }
                point[i] = (Math.Max(aLo[i], bLo[i]) + Math.Min(aHi[i], bHi[i])) * 0.5f;
            }
            return separation;
        }
    }
}
