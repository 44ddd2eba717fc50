/*
 * Declares an empty component type with no fields or methods of its own.
 */
using UnityEngine;
using UnityEngine.XR;

public sealed class PalazzoComponentPigBalloon : MonoBehaviour {
}
