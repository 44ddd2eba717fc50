/*
 * Holds a balloon proxy's buoyancy multiplier, which defaults to 1.
 */
using UnityEngine;

public class LevelBlockProxyBalloon : MonoBehaviour {
  public float buoyancyMultiplier = 1.0f;
}
