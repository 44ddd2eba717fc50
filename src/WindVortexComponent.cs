using UnityEngine;

/// <summary>
/// The trigger volume in front of a fan. It counts the wind points of the bodies inside, marks
/// pigs as in the fan, and queues every body that stays inside for the environment physics.
/// </summary>
[DisallowMultipleComponent]
[RequireComponent(typeof(Collider))]
public sealed class WindVortexComponent : MonoBehaviour {
    [System.NonSerialized] public WindVortexImpactQueue windVortexImpactQueue;

    void OnTriggerEnter(Collider other){
        var wind = FindWindComponent(other);
        if (wind != null) {
            wind.activeWindPoints++;
        }
        var pig = FindPig(other, wind);
        if (pig != null) {
            pig.inFan = true;
        }
    }

    void OnTriggerExit(Collider other){
        var wind = FindWindComponent(other);
        if (wind != null) {
            wind.activeWindPoints = Mathf.Max(0, wind.activeWindPoints - 1);
        }
        var pig = FindPig(other, wind);
        if (pig != null) {
            pig.inFan = wind != null && wind.activeWindPoints > 0;
        }
    }

    /// <summary>
    /// A body is queued once per physics step, however many of its colliders are inside.
    /// </summary>
    void OnTriggerStay(Collider other){
        var wind = FindWindComponent(other);
        if (wind == null || windVortexImpactQueue == null) {
            return;
        }
        var buffer = windVortexImpactQueue.Buffer;
        for (int i = 0, n = windVortexImpactQueue.Size; i < n; i++) {
            if (buffer[i].rb == wind.rb) {
                return;
            }
        }
        windVortexImpactQueue.Enqueue(wind.rb, wind.centerOffset, wind.maxWindPoints, wind.activeWindPoints, wind.windMultiplier);
    }

    /// <summary>
    /// Wind point colliders may sit on children of the body, so the search walks up the parents.
    /// </summary>
    static WindComponent FindWindComponent(Collider other){
        for (var t = other.transform; t != null; t = t.parent) {
            var wind = t.GetComponent<WindComponent>();
            if (wind != null) {
                return wind;
            }
        }
        return null;
    }

    static PalazzoComponentPig FindPig(Collider other, WindComponent wind){
        var levelBlock = wind != null ? wind.levelBlock : other.GetComponent<PalazzoComponentLevelBlock>();
        return levelBlock != null ? levelBlock.optionalPigComponent : null;
    }
}
