/*
 * Holds one block's health, damage state and optional damaged meshes and health bar, and passes
 * every collision to damageQueue for DamageHandler to resolve; damageQueue must be assigned before
 * the first collision, or OnCollisionEnter throws a NullReferenceException.
 */
using UnityEngine;

[DisallowMultipleComponent]
[RequireComponent(typeof(Collider))]
[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(PalazzoComponentLevelBlock))]
public sealed class DamageComponent : MonoBehaviour {
    public PalazzoComponentLevelBlock levelBlock;
    public MeshFilter meshFilter;
    public Mesh optionalHalfBrokenMesh;
    public Mesh optionalBrokenMesh;
    public ProgressMeter optionalHealthBar;

    [System.NonSerialized] public DamageQueue damageQueue;
    [System.NonSerialized] public DamageState damageState;
    [System.NonSerialized] public float maxHealth;
    [System.NonSerialized] public float health;
    [System.NonSerialized] public float damage;

    void OnCollisionEnter(Collision collision){
        damageQueue.Enqueue(this, collision);
    }
}
