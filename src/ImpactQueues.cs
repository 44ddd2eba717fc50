/*
 * Concrete impact queues for birds, damage, world impacts and wind vortices, each filling one
 * struct slot from a collision or collider. Bird and damage entries pack a pair of block types
 * into one integer, and the damage queue also applies a boss pig multiplier. Every Enqueue writes
 * all fields of its slot, since Clear leaves old data in the buffer.
 */
using UnityEngine;

public sealed class BirdImpactQueue : ImpactQueue<BirdImpactQueue.Data>
{
    public struct Data
    {
        public PalazzoComponentBird bird;
        public int impactType;
        public float impactMagnitude;
    }

    public BirdImpactQueue(int capacity) : base(capacity, 1024)
    {
    }

    public void Enqueue(PalazzoComponentBird dst, Collision collision)
    {
        var levelBlock = collision.collider.GetComponent<PalazzoComponentLevelBlock>();
        // A collider without a level block counts as BlockType.Invalid.
        var blockType = levelBlock?.BlockType ?? BlockType.Invalid;
        var index = Allocate();
        buffer[index].bird = dst;
        // Packs the struck block's type as the high digit and the bird's type as the low one: with
        // blockTypeCount 10, hitting type 3 with bird type 2 gives 32.
        buffer[index].impactType = BlockTypeHelper.blockTypeCount * (int)blockType + (int)dst.levelBlock.BlockType;
        buffer[index].impactMagnitude = collision.impulse.magnitude;
    }
}

public sealed class DamageQueue : ImpactQueue<DamageQueue.Data>
{
    public struct Data
    {
        public DamageComponent damageComponent;
        public int damageType;
        public float damageMagnitude;
        public Vector3 impactPosition;
    }

    public DamageQueue(int capacity) : base(capacity, 4096)
    {
    }

    public void Enqueue(DamageComponent dst, Collision collision)
    {
        // the damage comes from a block
        var levelBlock = collision.collider.GetComponent<PalazzoComponentLevelBlock>();
        var blockType = levelBlock?.BlockType ?? BlockType.Invalid;

        // the damage comes from TNT or something out of the level (like dynamite in custom levels)
        if (levelBlock == null) {
            var worldImpact = collision.collider.GetComponent<WorldImpactComponent>();
            blockType = worldImpact?.blockType ?? blockType;
        }

        var index = Allocate();
        buffer[index].damageComponent = dst;
        // The digit order is the reverse of the bird queue: the receiving block's type is high and
        // the source's is low. With count 10, source 3 hitting a target of type 2 gives 23.
        buffer[index].damageType = (int)blockType + BlockTypeHelper.blockTypeCount * (int)dst.levelBlock.BlockType;
        buffer[index].damageMagnitude = collision.impulse.magnitude;
        // Only the first contact point is recorded.
        buffer[index].impactPosition = collision.contacts[0].point;

        // apply the boss pig velocity threshold here because it is a blocktype pigtype pair
        if (dst.levelBlock.BlockType == BlockType.BossPig && levelBlock != null && levelBlock.optionalRigidbody != null) {
            if (levelBlock.optionalRigidbody.velocity.magnitude < dst.levelBlock.optionalPigComponent.optionalOtherBlockVelocityThreshold) {
                buffer[index].damageMagnitude *= dst.levelBlock.optionalPigComponent.optionalBossPigDamageMultiplier;
            }
        }
    }
}

public sealed class WorldImpactQueue : ImpactQueue<WorldImpactQueue.Data>
{
    public struct Data
    {
        public WorldImpactComponent worldImpactComponent;
        public PalazzoComponentLevelBlock levelBlock;
        public Vector3 impactPosition;
    }

    public WorldImpactQueue(int capacity) : base(capacity, 1024)
    {
    }

    public void Enqueue(WorldImpactComponent dst, Collision collision)
    {
        var index = Allocate();
        buffer[index].worldImpactComponent = dst;
        buffer[index].levelBlock = collision.collider.GetComponent<PalazzoComponentLevelBlock>();
        // Records the local position of the other object's transform, not a contact point.
        buffer[index].impactPosition = collision.transform.localPosition;
    }

    public void Enqueue(WorldImpactComponent dst, Collider collider)
    {
        var index = Allocate();
        buffer[index].worldImpactComponent = dst;
        buffer[index].levelBlock = collider.GetComponent<PalazzoComponentLevelBlock>();
        // For triggers, the other collider's local position is recorded in the same way.
        buffer[index].impactPosition = collider.transform.localPosition;
    }
}

/// <summary>
/// Holds the bodies inside a fan's wind vortex; EnvironmentPhysicsHandler reads this queue and
/// clears it each fixed step.
/// </summary>
public sealed class WindVortexImpactQueue : ImpactQueue<WindVortexImpactQueue.Data>
{
    public struct Data
    {
        public Rigidbody rb;
        public Vector3 centerOffset;
        /// <summary>
        /// Together with activeWindPoints, this sets the square-root scaling of the fan force.
        /// </summary>
        public int maxWindPoints;
        public int activeWindPoints;
        public float windMultiplier;
    }

    public WindVortexImpactQueue(int capacity) : base(capacity, 1024)
    {
    }

    public void Enqueue(Rigidbody rb, Vector3 centerOffset, int maxWindPoints, int activeWindPoints, float windMultiplier)
    {
        var index = Allocate();
        buffer[index].rb = rb;
        buffer[index].centerOffset = centerOffset;
        buffer[index].maxWindPoints = maxWindPoints;
        buffer[index].activeWindPoints = activeWindPoints;
        buffer[index].windMultiplier = windMultiplier;
    }
}
