using UnityEngine;

/// <summary>
/// Ground, water and other world colliders. Impacts of level blocks are queued and handled in the
/// entry point's FixedUpdate; a blockType of Water destroys what touches it.
/// </summary>
[DisallowMultipleComponent]
[RequireComponent(typeof(Collider))]
public sealed class WorldImpactComponent : ImpactComponent {
    public BlockType blockType;
    public ParticleEffectComponent prefabImpactFx;
    public string soundImpact;

    void OnCollisionEnter(Collision collision){
        if (worldImpactQueue != null && collision.collider.GetComponent<PalazzoComponentLevelBlock>() != null) {
            worldImpactQueue.Enqueue(this, collision);
        }
    }

    void OnTriggerEnter(Collider other){
        if (worldImpactQueue != null && other.GetComponent<PalazzoComponentLevelBlock>() != null) {
            worldImpactQueue.Enqueue(this, other);
        }
    }
}
