/*
 * Data-only component for a balloon block; Unity must also attach a collider, rigidbody, level
 * block and damage component to the same object.
 */
using UnityEngine;

[DisallowMultipleComponent]
[RequireComponent(typeof(Collider))]
[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(PalazzoComponentLevelBlock))]
[RequireComponent(typeof(DamageComponent))]
public sealed class BalloonComponent : MonoBehaviour
{
	public Rigidbody rb;
	public SpringJoint joint;
	public LineRenderer rope;
	public Vector3 startUpVector;
	public float speedVariationAmplitude = 0.01f;
	public float speedVariationFrequency = 50;
	public float buoyancyMultiplier = 1;
}
