/*
 * Holds the intro PlayableDirector timeline and a balloon object.
 */
using UnityEngine;
using UnityEngine.Playables;

public class IntroComponent : MonoBehaviour {
  public PlayableDirector timeLine;
  public GameObject balloon;
}
