// Stand-in for the engine's CharacterController (UnityEngine): a collider moved by Move/SimpleMove that stops at solid colliders.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class CharacterController : Collider
    {
        internal Vector3 m_Center = Vector3.zero;
        internal float m_Radius = 0.5f;
        internal float m_Height = 2f;

        /// <summary>
        /// Unity exposes this state as isGrounded, velocity and collisionFlags, and the shape as
        /// center, radius and height; this stub has no public property for any of them.
        /// </summary>
        [NonSerialized] private bool grounded;
        [NonSerialized] private float fallSpeed;
        [NonSerialized] private CollisionFlags flags;
        [NonSerialized] private Vector3 lastVelocity;

        // An upright capsule, seen as its world box.
        internal override Bounds ComputeWorldBounds()
        {
            float r = m_Radius;
            float h = Math.Max(m_Height, 2f * r);
            return WorldBoxBounds(m_Center, new Vector3(2f * r, h, 2f * r));
        }

        // Moves by the displacement one axis at a time, stopping each axis at the first solid collider in the way.
        public CollisionFlags Move(Vector3 motion)
        {
            // Unity sweeps the capsule with skin width, step offset and slope limit, slides along
            // what it hits and calls OnControllerColliderHit; this stub does none of that and
            // instead tries each axis in turn against world boxes.
            flags = CollisionFlags.None;
            Vector3 start = transform.position;
            if (!Participates)
            {
                transform.position = start + motion;
                return flags;
            }
            List<Collider> solids = new List<Collider>();
            Rigidbody ownBody = attachedRigidbody;
            foreach (Collider c in Object.AllLive<Collider>())
            {
                if (c != this && !c.m_IsTrigger && c.Participates && (ownBody == null || c.attachedRigidbody != ownBody))
                {
                    c.RefreshShape();
                    solids.Add(c);
                }
            }
            for (int axis = 0; axis < 3; axis++)
            {
                float amount = motion[axis];
                if (amount == 0f)
                {
                    continue;
                }
                if (MoveAxis(axis, amount, solids))
                {
                    if (axis == 1)
                    {
                        flags |= amount < 0f ? CollisionFlags.Below : CollisionFlags.Above;
                    }
                    else
                    {
                        flags |= CollisionFlags.Sides;
                    }
                }
            }
            grounded = (flags & CollisionFlags.Below) != 0;
            float dt = Time.deltaTime;
            lastVelocity = dt > 0f ? (transform.position - start) / dt : Vector3.zero;
            return flags;
        }

        // Moves at the given speed (its y ignored) and falls under gravity; true when grounded.
        public bool SimpleMove(Vector3 speed)
        {
            float dt = Time.deltaTime;
            fallSpeed = grounded ? 0f : fallSpeed;
            fallSpeed += Physics.gravity.y * dt;
            Move(new Vector3(speed.x, fallSpeed, speed.z) * dt);
            if (grounded)
            {
                fallSpeed = 0f;
            }
            return grounded;
        }

        // True when blocked: the controller ends at the last free spot along the axis.
        private bool MoveAxis(int axis, float amount, List<Collider> solids)
        {
            Vector3 from = transform.position;
            Vector3 to = from;
            to[axis] += amount;
            List<Collider> blockers = new List<Collider>();
            RefreshShape();
            List<Collider> alreadyInside = solids.FindAll(c => Physics.Penetrates(this, c));
            transform.position = to;
            RefreshShape();
            foreach (Collider c in solids)
            {
                if (!alreadyInside.Contains(c) && Physics.Penetrates(this, c))
                {
                    blockers.Add(c);
                }
            }
            if (blockers.Count == 0)
            {
                return false;
            }
            float free = Physics.LastFree(fraction =>
            {
                transform.position = Vector3.LerpUnclamped(from, to, fraction);
                RefreshShape();
                return blockers.Exists(c => Physics.Penetrates(this, c));
            });
            transform.position = Vector3.LerpUnclamped(from, to, free);
            RefreshShape();
            return true;
        }
    }
}
