/*
 * Gathers developer shortcuts: fixed debug key bindings, logging helpers, and editor-only cheats
 * that force a win, force a loss or reset the slingshot state. It also draws debug rays from the
 * hand and head poses. Methods marked Conditional are stripped from calling code, along with their
 * argument evaluation, unless the named symbol is defined. Key checks use Input.GetKeyDown, so
 * each is true only on the frame the key goes down.
 */
using System.Diagnostics;
using System.Collections.Generic;
using UnityEngine;

public static class PalazzoDebug {
  public const KeyCode WIN_KEY = KeyCode.K;
  public const KeyCode LOSE_KEY = KeyCode.L;
  public const KeyCode RESET_LEVEL_KEY = KeyCode.R;
  public const KeyCode TRIGGER_KEY = KeyCode.X;
  public const KeyCode MENU_KEY = KeyCode.Z;
  public const KeyCode SECONDARY_MENU_KEY = KeyCode.C;
  public const KeyCode SWITCH_DESKTOP_MODE_KEY = KeyCode.Alpha1;
  public const KeyCode SWITCH_FOV_MODE_KEY = KeyCode.Alpha2;
  public const KeyCode PLACE_LEVEL_KEY = KeyCode.P;
  // position movement
  public const KeyCode MOVE_LEFT_KEY = KeyCode.A;
  public const KeyCode MOVE_RIGHT_KEY = KeyCode.D;
  public const KeyCode MOVE_UP_KEY = KeyCode.E;
  public const KeyCode MOVE_DOWN_KEY = KeyCode.Q;
  public const KeyCode MOVE_FORWARD_KEY = KeyCode.W;
  public const KeyCode MOVE_BACK_KEY = KeyCode.S;
  // rotation controls
  public const KeyCode TURN_RIGHT = KeyCode.V;
  public const KeyCode TURN_LEFT = KeyCode.C;
  public const float MOVE_SPEED = 1.0f;

  /// <summary>
  /// Calls are compiled out unless DEBUG is defined, so the message string is not even built.
  /// </summary>
  [Conditional("DEBUG")]
  public static void Spam(string msg) {
    // Passing msg as a "{0}" argument keeps braces inside msg from being read as format
    // placeholders.
    UnityEngine.Debug.unityLogger.logHandler.LogFormat(LogType.Log, null, "{0}", msg);
  }

  public static void Log(string msg) {
    UnityEngine.Debug.unityLogger.logHandler.LogFormat(LogType.Log, null, "{0}", msg);
  }

  public static void Warn(string msg) {
    UnityEngine.Debug.unityLogger.logHandler.LogFormat(LogType.Warning, null, "{0}", msg);
  }

  public static void Error(string msg) {
    UnityEngine.Debug.unityLogger.logHandler.LogFormat(LogType.Error, null, "{0}", msg);
  }

  public static bool SwitchFovMode() {
    return Input.GetKeyDown(SWITCH_FOV_MODE_KEY);
  }

  public static bool PlaceLevel() {
    return Input.GetKeyDown(PLACE_LEVEL_KEY);
  }

  /// <summary>
  /// Runs only in editor builds.
  /// </summary>
  [Conditional("UNITY_EDITOR")]
  public static void CheckWin(LevelContext levelContext) {
    if (Input.GetKeyDown(WIN_KEY)) {
      List<PalazzoComponentPig> pigs = levelContext.pigs;
      for (int i = 0; i < pigs.Count; i++) {
        DamageComponent damageComponent = pigs[i].levelBlock.optionalDamageComponent;
        // Sets every pig's damage component to zero health with damage 1. Each pig's level block
        // must have a non-null optionalDamageComponent.
        damageComponent.damage = 1;
        damageComponent.health = 0;
      }
      // Adds 5000 per pig, so three pigs add 15000. The block score is set to exactly the first
      // star threshold, and one launched bird is recorded.
      levelContext.pigScore += levelContext.pigs.Count * 5000;
      levelContext.blockScore = levelContext.level.levelSettings.scoreStar1;
      levelContext.birdCountLaunched = 1;
    }
  }

  [Conditional("UNITY_EDITOR")]
  public static void CheckLose(LevelContext levelContext) {
    if (Input.GetKeyDown(LOSE_KEY)) {
      List<PalazzoComponentBird> birds = levelContext.birds;
      for (int i = 0; i < birds.Count; i++) {
        PalazzoComponentBird bird = birds[i];
        // Zeroing the stay-alive time and setting the Dead state ends every bird at once.
        bird.stayAliveForSeconds = 0;
        bird.flightState = BirdFlightState.Dead;
      }
    }
  }

  [Conditional("UNITY_EDITOR")]
  public static void CheckResetLevel(
      LevelFactory levelFactory,
      LevelContext levelContext,
      SlingshotAimHandler slingshotAimHandler,
      SlingshotLoader slingshotLoader,
      BirdsRemainingHandler birdsRemainingHandler,
      InputHandler inputHandler) {
    // Resets on the R key or a touchpad press.
    if (Input.GetKeyDown(RESET_LEVEL_KEY) || inputHandler.TouchpadPressDown()) {
      slingshotAimHandler.Reset();
      slingshotLoader.Reset();
      birdsRemainingHandler.Reset();
    }
  }

  [Conditional("UNITY_EDITOR")]
  public static void DrawHandForward(
      ARTransforms arTransforms,
      InputHandler inputHandler,
      InputType hand) {
    // Converts the hand's pose from AR space to level space, then draws a 100-unit green line
    // along its forward axis.
    Vector3 wp = arTransforms.ARWorldToLevelWorld(inputHandler.GetHandPalazzoWorldPosition(hand));
    Quaternion wr = arTransforms.ARWorldToLevelWorld(inputHandler.GetHandPalazzoWorldRotation(hand));
    Vector3 forward = (wr * Vector3.forward);
    UnityEngine.Debug.DrawLine(wp, wp + (forward * 100f), Color.green);
  }

  [Conditional("UNITY_EDITOR")]
  public static void DrawHeadForward(
      ARTransforms arTransforms,
      InputHandler inputHandler) {
    // Same as the hand ray, but uses the head pose and draws in red.
    Vector3 wp = arTransforms.ARWorldToLevelWorld(inputHandler.GetHeadPalazzoWorldPosition());
    Quaternion wr = arTransforms.ARWorldToLevelWorld(inputHandler.GetHeadPalazzoWorldRotation());
    Vector3 forward = (wr * Vector3.forward);
    UnityEngine.Debug.DrawLine(wp, wp + (forward * 100f), Color.red);
  }
}
