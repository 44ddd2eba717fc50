/*
 * Carries a pooled particle effect's pool index and remaining lifetime in seconds.
 */
namespace BrivaTor.Palazzo {
	using UnityEngine;

	[DisallowMultipleComponent]
	public sealed class ParticleEffectComponent : MonoBehaviour {
		[HideInInspector] public int prefabPoolToken;
		public float ttl;
	}
}
