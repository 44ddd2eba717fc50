/*
 * Gives other code a reference to a particle system renderer.
 */
using UnityEngine;
[DisallowMultipleComponent]
public class MeshParticleSystemComponent : MonoBehaviour {
    public ParticleSystemRenderer particleSystemRenderer;
}
