/*
 * Holds an optional custom bird platform offset and rotation for a teleportation point proxy.
 */
using UnityEngine;

[DisallowMultipleComponent]
[RequireComponent(typeof(LevelBlockProxy))]
public sealed class LevelBlockProxyTeleportationPoint : MonoBehaviour {
  // Teleportation point data.
  public bool useCustomPlacement;
  public Vector3 birdPlatformOffset;
  public Vector3 birdPlatformRotation;
}
