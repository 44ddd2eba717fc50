/*
 * Attaches LevelSettings to a level prefab's root object.
 */
using UnityEngine;

[DisallowMultipleComponent]
public sealed class PalazzoComponentLevel : MonoBehaviour {
    public LevelSettings levelSettings;
}
