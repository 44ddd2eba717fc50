using System;

using UnityEngine;

/// <summary>
/// The rig's roots and scales. AR world space is the local space of ARWorldRoot, where the camera
/// root stands; level world space is the local space of ARLevelRoot, where levels are built.
/// </summary>
[Serializable]
public sealed class ARTransforms
{
    public Transform ARWorldRoot;
    public Transform ARLevelRoot;
    public Transform ARCameraRoot;
    public Transform arCamera;
    public Camera arCameraComponent;

    public float physicalLevelScaleUp = 1.0f;
    public float visualLevelScaleDown = 1.0f;
    public float vrVisualScaleUpMultiplier = 1.0f;

    public Vector3 ARWorldToLevelWorld(Vector3 arWorldPosition)
    {
        return ARLevelRoot.InverseTransformPoint(ARWorldRoot.TransformPoint(arWorldPosition));
    }

    /// <summary>
    /// Converts a distance. Both roots scale uniformly, so the ratio of their world scales gives
    /// it: with the level root scaled up by 10 under the world root, 10 becomes 1.
    /// </summary>
    public float ARWorldToLevelWorld(float arWorldDistance)
    {
        float arWorldScale = ARWorldRoot.TransformVector(Vector3.right).magnitude;
        float levelWorldScale = ARLevelRoot.TransformVector(Vector3.right).magnitude;
        return arWorldDistance * arWorldScale / levelWorldScale;
    }

    public Quaternion ARWorldToLevelWorld(Quaternion arWorldRotation)
    {
        return Quaternion.Inverse(ARLevelRoot.rotation) * ARWorldRoot.rotation * arWorldRotation;
    }

    /// <summary>
    /// The level world position with its height dropped.
    /// </summary>
    public Vector3 ARWorldToLevelWorldInXZ(Vector3 arWorldPosition)
    {
        return PalazzoAux.x0z(ARWorldToLevelWorld(arWorldPosition));
    }

    public Vector3 LevelWorldToARWorld(Vector3 levelWorldPosition)
    {
        return ARWorldRoot.InverseTransformPoint(ARLevelRoot.TransformPoint(levelWorldPosition));
    }
}
