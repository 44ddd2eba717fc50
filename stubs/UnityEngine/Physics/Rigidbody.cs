// Stand-in for the engine's Rigidbody (UnityEngine): velocities, mass, forces by ForceMode and sleeping, moved by Physics.Simulate.
using System;

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        internal Vector3 m_Velocity;
        internal Vector3 m_AngularVelocity;
        internal float m_Mass = 1f;
        internal float m_AngularDrag = 0.05f;
        internal bool m_UseGravity = true;
        internal bool m_IsKinematic;
        /// <summary>
        /// Zero unless set; Unity works the center of mass out from the attached colliders until it
        /// is set, but this stub keeps it at the body's origin.
        /// </summary>
        internal Vector3 m_CenterOfMass;
        internal float m_MaxAngularVelocity = 7f;
        internal RigidbodyInterpolation m_Interpolation;
        internal CollisionDetectionMode m_CollisionDetectionMode;

        // Runtime state: forces gathered until the next step, sleep, and the pose before the last step.
        [NonSerialized] internal Vector3 forceSum;
        [NonSerialized] internal Vector3 accelerationSum;
        [NonSerialized] internal Vector3 impulseSum;
        [NonSerialized] internal Vector3 velocityChangeSum;
        [NonSerialized] internal Vector3 torqueSum;
        [NonSerialized] internal Vector3 angularAccelerationSum;
        [NonSerialized] internal Vector3 angularImpulseSum;
        [NonSerialized] internal Vector3 angularVelocityChangeSum;
        [NonSerialized] internal bool sleeping;
        [NonSerialized] internal bool movedThisStep;
        [NonSerialized] internal bool movedByTransform;
        [NonSerialized] internal Vector3 previousPosition;
        [NonSerialized] internal Quaternion previousRotation;

        public Vector3 velocity
        {
            get { return m_Velocity; }
            set
            {
                m_Velocity = value;
                WakeIfNonZero(value);
            }
        }

        public Vector3 angularVelocity
        {
            get { return m_AngularVelocity; }
            set
            {
                m_AngularVelocity = value;
                WakeIfNonZero(value);
            }
        }

        public float mass
        {
            get { return m_Mass; }
            set { m_Mass = Math.Max(value, 1E-07f); }
        }

        public bool useGravity
        {
            get { return m_UseGravity; }
            set { m_UseGravity = value; }
        }

        public bool isKinematic
        {
            get { return m_IsKinematic; }
            set
            {
                if (m_IsKinematic && !value)
                {
                    WakeUp();
                }
                m_IsKinematic = value;
            }
        }

        // Local to the body's position and rotation.
        public Vector3 centerOfMass
        {
            get { return m_CenterOfMass; }
            set { m_CenterOfMass = value; }
        }

        public Vector3 worldCenterOfMass
        {
            get { return transform.position + transform.rotation * m_CenterOfMass; }
        }

        public float maxAngularVelocity
        {
            get { return m_MaxAngularVelocity; }
            set { m_MaxAngularVelocity = value; }
        }

        public RigidbodyInterpolation interpolation
        {
            get { return m_Interpolation; }
            set { m_Interpolation = value; }
        }

        public CollisionDetectionMode collisionDetectionMode
        {
            get { return m_CollisionDetectionMode; }
            set { m_CollisionDetectionMode = value; }
        }

        /// <summary>
        /// In this stub, getting and setting go straight through the transform, so a new position
        /// shows at once; in Unity, Rigidbody.position sets the body in the physics engine and the
        /// transform follows at the next physics step.
        /// </summary>
        public Vector3 position
        {
            get { return transform.position; }
            set { transform.position = value; }
        }

        public bool IsSleeping()
        {
            return sleeping;
        }

        public void Sleep()
        {
            sleeping = true;
            m_Velocity = Vector3.zero;
            m_AngularVelocity = Vector3.zero;
            ClearForces();
        }

        public void WakeUp()
        {
            sleeping = false;
        }

        private void WakeIfNonZero(Vector3 change)
        {
            if (change != Vector3.zero)
            {
                WakeUp();
            }
        }

        public void AddForce(Vector3 force)
        {
            AddForce(force, ForceMode.Force);
        }

        // Gathered and applied at the next physics step, like the engine.
        public void AddForce(Vector3 force, ForceMode mode)
        {
            switch (mode)
            {
                case ForceMode.Force: forceSum += force; break;
                case ForceMode.Acceleration: accelerationSum += force; break;
                case ForceMode.Impulse: impulseSum += force; break;
                case ForceMode.VelocityChange: velocityChangeSum += force; break;
            }
            WakeIfNonZero(force);
        }

        public void AddTorque(Vector3 torque, ForceMode mode)
        {
            switch (mode)
            {
                case ForceMode.Force: torqueSum += torque; break;
                case ForceMode.Acceleration: angularAccelerationSum += torque; break;
                case ForceMode.Impulse: angularImpulseSum += torque; break;
                case ForceMode.VelocityChange: angularVelocityChangeSum += torque; break;
            }
            WakeIfNonZero(torque);
        }

        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode)
        {
            AddForce(force, mode);
            AddTorque(Vector3.Cross(position - worldCenterOfMass, force), mode);
        }

        internal void ClearForces()
        {
            forceSum = Vector3.zero;
            accelerationSum = Vector3.zero;
            impulseSum = Vector3.zero;
            velocityChangeSum = Vector3.zero;
            torqueSum = Vector3.zero;
            angularAccelerationSum = Vector3.zero;
            angularImpulseSum = Vector3.zero;
            angularVelocityChangeSum = Vector3.zero;
        }

        // One step: gathered forces and gravity change the velocities, which then move and turn the body.
        // inertiaPerMass is a scalar moment of inertia divided by the mass (from the body's collider boxes).
        internal void Integrate(float dt, float inertiaPerMass)
        {
            Transform t = transform;
            previousPosition = t.position;
            previousRotation = t.rotation;

            float invMass = 1f / m_Mass;
            Vector3 v = m_Velocity
                + (forceSum * invMass + accelerationSum + (m_UseGravity ? Physics.gravity : Vector3.zero)) * dt
                + impulseSum * invMass + velocityChangeSum;

            // The stub turns every axis with one scalar inertia, unlike Unity, which uses a
            // per-axis inertiaTensor and inertiaTensorRotation, so here a torque gives the same
            // angular acceleration about any axis of a long body.
            float invInertia = 1f / (m_Mass * Math.Max(inertiaPerMass, 1E-04f));
            Vector3 w = m_AngularVelocity
                + (torqueSum * invInertia + angularAccelerationSum) * dt
                + angularImpulseSum * invInertia + angularVelocityChangeSum;
            if (m_AngularDrag > 0f)
            {
                w *= 1f / (1f + m_AngularDrag * dt);
            }
            w = Vector3.ClampMagnitude(w, m_MaxAngularVelocity);
            ClearForces();

            m_Velocity = v;
            m_AngularVelocity = w;

            Vector3 com = previousPosition + previousRotation * m_CenterOfMass;
            Vector3 newCom = com + v * dt;
            float speed = w.magnitude;
            if (speed > 1E-06f)
            {
                Quaternion turn = Quaternion.AngleAxis(speed * dt * Mathf.Rad2Deg, w / speed);
                Quaternion newRotation = Quaternion.Normalize(turn * previousRotation);
                t.SetPositionAndRotation(newCom - newRotation * m_CenterOfMass, newRotation);
            }
            else
            {
                t.position = newCom - previousRotation * m_CenterOfMass;
            }
            movedThisStep = true;
        }

        // Puts the body at a fraction of the way from its pose before the step to its pose after it.
        internal void SetStepPose(Vector3 endPosition, Quaternion endRotation, float fraction)
        {
            transform.SetPositionAndRotation(
                Vector3.LerpUnclamped(previousPosition, endPosition, fraction),
                Quaternion.Slerp(previousRotation, endRotation, fraction));
        }
    }
}
