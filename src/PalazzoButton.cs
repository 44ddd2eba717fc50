/*
 * Gives a button a typed buttonType field that handlers switch on.
 */
using UnityEngine;
using UnityEngine.UI;

using TMPro;

public abstract class PalazzoButton<T> : PalazzoButton {
    public T buttonType;
}
