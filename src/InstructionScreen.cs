/*
 * Holds the buttons shown on the instruction screen.
 */
using UnityEngine;

[DisallowMultipleComponent]
public sealed class InstructionScreen : MonoBehaviour {
  public ScoreboardButton[] buttons;
}
