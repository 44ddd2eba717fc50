using UnityEngine;

/// <summary>
/// One per world scene: the environment to place under the level root, where the player starts,
/// and the world colliders that report impacts.
/// </summary>
[DisallowMultipleComponent]
public sealed class PalazzoPlatformVR : EvbeDex.SingleInstanceBehavior<PalazzoPlatformVR> {
    public Transform enviromentTransform;
    public Transform startPosition;
    public ImpactComponent[] impactComponents;

    /// <summary>
    /// The environment was moved under the level root, out of this scene, so it goes with the scene.
    /// </summary>
    public override void OnDestroy()
    {
        base.OnDestroy();
        if (enviromentTransform != null)
        {
            Destroy(enviromentTransform.gameObject);
        }
    }
}
