/*
 * Holds a star's effect object, renderer, animator and audio event name, all assigned in the
 * inspector.
 */
using UnityEngine;

[DisallowMultipleComponent]
[RequireComponent(typeof(GameObject))]
[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(Animator))]
public sealed class PalazzoComponentStar : MonoBehaviour {
  public GameObject starFX;
  public MeshRenderer meshRenderer;
  public Animator animator;
  public string audioEventName;
}
