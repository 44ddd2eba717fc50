/*
 * Defines editor placeholders that name the prefab a level block should use, and an attachment
 * that links one proxy to another proxy at an anchor point. The comparer lets proxies act as
 * hashed keys.
 */
using UnityEngine;

public struct LevelBlockProxyComparer : System.Collections.Generic.IEqualityComparer<LevelBlockProxy> {
  public bool Equals(LevelBlockProxy x, LevelBlockProxy y) => x == y; // This intentionally uses "==" to compare unity objects that are missing

  /// <summary>
  /// The hash comes from the object's own GetHashCode.
  /// </summary>
  public int GetHashCode(LevelBlockProxy obj) => obj.GetHashCode();
}

[DisallowMultipleComponent]
[ExecuteInEditMode]
public sealed class LevelBlockProxy : MonoBehaviour {
  public PalazzoComponentLevelBlock levelBlockPrefab;
}

[DisallowMultipleComponent]
[RequireComponent(typeof(LevelBlockProxy))]
public sealed class LevelBlockProxyAttachment : MonoBehaviour {
  /// <summary>
  /// This is the proxy this one is attached to, together with the anchor point of the connection.
  /// </summary>
  public LevelBlockProxy connectedBlock;
  public Vector3 connectedAnchor;
}
