/*
 * Holds editor-placed fan settings: range, outward force, speed, and speed variation amplitude and
 * frequency.
 */
using UnityEngine;

[DisallowMultipleComponent]
[RequireComponent(typeof(LevelBlockProxy))]
[ExecuteInEditMode]
public sealed class LevelBlockProxyFan : MonoBehaviour {
  public float range = 20.0f;
  public float outwardsForce = 5.0f;
  public float speed = 100.0f;
  public float speedVariationAmplitude = 2.0f;
  public float speedVariationFrequency = 100.0f;
}
