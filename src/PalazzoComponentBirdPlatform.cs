/*
 * Holds a platform highlight object and the spots where birds stand.
 */
using UnityEngine;

[DisallowMultipleComponent]
public class PalazzoComponentBirdPlatform : MonoBehaviour {
    public GameObject highLight;
    public Transform[] birdPositions;
}
