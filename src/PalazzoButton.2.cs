/*
 * Unity component holding a button's sprite objects, collider settings and runtime state, allowed
 * once per GameObject.
 */
using UnityEngine;

[DisallowMultipleComponent]
public class PalazzoButton : MonoBehaviour
{
    public GameObject defaultSprite;
    public GameObject hoverSprite;
    public GameObject disabledSprite;
    public bool useCollider;
    public Collider optionalCollider;

    /// <summary>
    /// Unity does not save NonSerialized fields, so they take their defaults on each load, and
    /// isEnabled starts true.
    /// </summary>
    [System.NonSerialized]
    public bool isHover;

    [System.NonSerialized]
    public float elapsedNormalized;

    [System.NonSerialized]
    public Vector3 rootPosition;

    [System.NonSerialized]
    public bool isEnabled = true;
}
