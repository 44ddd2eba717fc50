/*
 * Moves this object every effectDuration seconds onto the local position, rotation and scale of a
 * randomly chosen transform; the first move comes after a random delay.
 */
using UnityEngine;

public sealed class RandomSpeakerEffectPosition: MonoBehaviour {
    [SerializeField] Transform [] positions = default;
    [SerializeField] float effectDuration = default;

    float timer;

    void Start() {
        // The random start delay staggers several copies of this effect.
        timer = Random.Range(0, effectDuration);
    }

    void Update() {
        timer -= Time.deltaTime;
        if (timer <= 0) {
            var position = positions[Random.Range(0, positions.Length)];
            transform.localPosition = position.localPosition;
            transform.localRotation = position.localRotation;
            transform.localScale = position.localScale;
            timer = effectDuration;
        }
    }
}
