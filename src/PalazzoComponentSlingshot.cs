/*
 * Holds the slingshot's animator, projectile spawn point and pulse effect, plus unsaved aiming
 * flags and tension.
 */
using System;
using UnityEngine;

[DisallowMultipleComponent]
[RequireComponent(typeof(Animator))]
public sealed class PalazzoComponentSlingshot : MonoBehaviour {
  public Animator anim;
  public Transform projectileLocation;
  public ParticleSystem pulseFX;
  [NonSerialized]
  public bool isAiming = false;
  [NonSerialized]
  public bool isRubberbandInGrabRange = false;
  [NonSerialized]
  public float tensionMagnitude = 0f;
}
