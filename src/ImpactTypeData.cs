/*
 * Holds the effect prefab and the heavy, medium and light sound identifiers for one impact type.
 */
using UnityEngine;

public sealed class ImpactTypeData : MonoBehaviour
{
    public ParticleEffectComponent prefabImpactFx;
    public string soundImpactHeavy = "type/impact/heavy";
    public string soundImpactMedium = "type/impact/medium";
    public string soundImpactLight = "type/impact/light";
}
