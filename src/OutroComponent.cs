/*
 * Holds the outro's balloon animator, despawn effect and a runtime done flag.
 */
using UnityEngine;

public class OutroComponent : MonoBehaviour {
    public Animator balloonAnimator;
    public ParticleEffectComponent despawnEffect;

    [System.NonSerialized]
    public bool done = true;
}
