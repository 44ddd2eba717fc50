/*
 * Counts the collisions and trigger overlaps the object is in, and keeps fade raised while that
 * count is above zero.
 */
using UnityEngine;

[RequireComponent(typeof(Collider))]
[RequireComponent(typeof(Rigidbody))]
public sealed class FadeOnImpactComponent : MonoBehaviour
{
    [HideInInspector]
    public bool fade;

    [HideInInspector]
    public int collisionCounter;

    void OnCollisionEnter(Collision collision)
    {
        collisionCounter += 1;
        fade = true;
    }

    void OnCollisionExit(Collision collision)
    {
        collisionCounter -= 1;
        // Fade clears only once every contact and overlap counted so far has ended.
        fade = collisionCounter != 0;
    }

    void OnTriggerEnter(Collider collider)
    {
        collisionCounter += 1;
        fade = true;
    }

    void OnTriggerExit(Collider other)
    {
        collisionCounter -= 1;
        fade = collisionCounter != 0;
    }
}
