/*
 * Per-block-type configuration keyed by type: sound names as strings, plus score and particle
 * effect prefabs for spawn, despawn, impact, damage, destroy, fuse and hit.
 */
using UnityEngine;

[DisallowMultipleComponent]
public sealed class BlockTypeData : MonoBehaviour
{
	public BlockType type;
	public string soundSpawn;
	public string soundDespawn;
	public string soundDamage;
	public string soundDestroy;
	public string soundDestroyExtra;
	public string soundFuse;
	public ScoreEffectComponent scoreFx;

	public ParticleEffectComponent prefabSpawnFx;
	public ParticleEffectComponent prefabDespawnFx;
	public ParticleEffectComponent prefabImpactFx;
	public ParticleEffectComponent prefabDamageFx;
	public ParticleEffectComponent prefabDestroyFx;
	public ParticleEffectComponent prefabFuseFx;
	public ParticleEffectComponent prefabHitFx;

	/// <summary>
	/// Impact sounds come in three strengths plus a separate hit variant.
	/// </summary>
	public string soundImpactLight;
	public string soundImpactMedium;
	public string soundImpactHeavy;
	public string soundImpactHit;
}
