/*
 * Records which WorldType a boss pig proxy belongs to.
 */
using UnityEngine;

[DisallowMultipleComponent]
[RequireComponent(typeof(LevelBlockProxy))]
public sealed class LevelBlockProxyBossPig : MonoBehaviour {
  public WorldType bossType;
}
