using UnityEngine;

/// <summary>
/// A world collider that reports impacts. The queue is given at run time by whoever owns the world
/// scene; without one, impacts are not reported.
/// </summary>
public class ImpactComponent : MonoBehaviour {
    [System.NonSerialized] public WorldImpactQueue worldImpactQueue;
}
