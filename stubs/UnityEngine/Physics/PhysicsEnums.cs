// Stand-in for the engine's physics enums (UnityEngine): ForceMode, RigidbodyInterpolation, CollisionDetectionMode, CollisionFlags.
using System;

namespace UnityEngine
{
    public enum ForceMode
    {
        Force = 0,
        Acceleration = 5,
        Impulse = 1,
        VelocityChange = 2
    }

    public enum RigidbodyInterpolation
    {
        Interpolate = 1
    }

    public enum CollisionDetectionMode
    {
        Continuous = 1
    }

    [Flags]
    public enum CollisionFlags
    {
        None = 0,
        Sides = 1,
        Above = 2,
        Below = 4
    }
}
