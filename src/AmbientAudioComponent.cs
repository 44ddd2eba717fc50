/*
 * Holds inspector-assigned right and left transforms; it has no behaviour of its own.
 */
using UnityEngine;

public sealed class AmbientAudioComponent : MonoBehaviour
{
	public Transform right;
	public Transform left;
}
