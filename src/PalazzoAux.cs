/*
 * Collects shared helpers: list removal by swapping, floored modulo, vector flattening, enum
 * listing, throw velocity, Bezier points, localized level names, and the math that puts menus in
 * front of the head. The menu helpers build on CalcLevelGuiDirection, the unit vector from the
 * level origin to the head. Position, rotation and the has-changed test all derive from it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

public static class PalazzoAux {
    const float TRAJECTORY_VELOCITY_MUL = 0.015f;
    const float GUI_ANGLE_THRESHOLD = 15.0f;

    /// <summary>
    /// A scalar PID controller. The integral and previous error persist between Tick calls until
    /// ResetCache.
    /// </summary>
    public sealed class PidScalar {
        public float kp, ki, kd;

        float integral, errorPrev;

        public void ResetCache() {
            integral = 0.0f;
            errorPrev = 0.0f;
        }

        /// <summary>
        /// dt must be above zero because it divides the derivative. After ResetCache the first
        /// derivative is error/dt, because errorPrev starts at 0.
        /// </summary>
        public float Tick(float error, float dt) {
            integral += error * dt;
            var derivative = (error - errorPrev) / dt;
            errorPrev = error;

            return kp * error + ki * integral + kd * derivative;
        }
    }

    /// <summary>
    /// Removes li[i] in constant time by moving the last item into its slot. Order is not kept.
    /// Decrementing i and n lets a forward loop's ++i visit the moved item. For example, with
    /// [a,b,c,d], i=1 and n=4, the list becomes [a,d,c], with i=0 and n=3.
    /// </summary>
    public static void ReplaceWithLast<T>(List<T> li, ref int i, ref int n) {
        n -= 1;
        li[i] = li[n];
        li.RemoveAt(n);
        i -= 1;
    }

    /// <summary>
    /// obj must be in the list. IndexOf gives -1 otherwise, and the indexer then throws.
    /// </summary>
    public static void ReplaceWithLast<T>(List<T> li, T obj) {
        var i = li.IndexOf(obj);
        var n = li.Count - 1;
        li[i] = li[n];
        li.RemoveAt(n);
    }

    /// <summary>
    /// Floored modulo: the result takes the sign of b. For example, Mod(-1, 3) = -1 - (-1)*3 = 2,
    /// where % would give -1.
    /// </summary>
    public static int Mod(int a, int b) {
        return a - (int)Math.Floor((double)a / (double)b) * b;
    }

    public static float Mod(float a, float b) {
        return a - (float)Math.Floor((double)a / (double)b) * b;
    }

    public static Vector3 x0z(Vector3 v) {
        v.y = 0.0f;
        return v;
    }

    public static Vector3 xy0(Vector3 v) {
        v.z = 0.0f;
        return v;
    }

    /// <summary>
    /// T must be an enum type.
    /// </summary>
    public static T[] EnumToArray<T>() {
        return System.Enum.GetValues(typeof(T)).OfType<object>().Select(o => (T)o).ToArray();
    }

    public static void DisconnectFromJointBeforeDestroy(SpringJoint joint) {
        var connectedBody = joint.connectedBody;
        connectedBody.Sleep();
        connectedBody.WakeUp();
    }

    /// <summary>
    /// Speed grows with the angle between the hand and straight down: 0.15 per degree times
    /// handDirection. Pointing down gives 0, level gives 13.5, and up gives 27, for a unit vector.
    /// </summary>
    public static Vector3 CalcTrajectoryVelocity(Vector3 handDirection) {
        return 10.0f * (TRAJECTORY_VELOCITY_MUL * Vector3.Angle(Vector3.down, handDirection)) * handDirection;
    }

    static Vector3 CalcLevelGuiDirection(ARTransforms arTransforms, InputHandler inputHandler) {
        return Vector3.Normalize(inputHandler.GetHeadPalazzoWorldPosition() - arTransforms.LevelWorldToARWorld(Vector3.zero));
    }

    /// <summary>
    /// It first aims at a point distanceFromFace from the head toward the level, raised by
    /// heightOffset. Then it rescales so the result sits exactly distanceFromFace from the head.
    /// For example, with 1 and 0.3 it lands near (0, 0.29, -0.96) from the head when the head lies
    /// along +z from the level.
    /// </summary>
    public static Vector3 CalcLevelGuiPosition(ARTransforms arTransforms, InputHandler inputHandler, MenuSettings menuSettings) {
        var headPosition = inputHandler.GetHeadPalazzoWorldPosition();
        var target = headPosition - CalcLevelGuiDirection(arTransforms, inputHandler).normalized * menuSettings.distanceFromFace
            + Vector3.up * menuSettings.heightOffset;
        var direction = target - headPosition;
        return headPosition + direction.normalized * menuSettings.distanceFromFace;
    }

    /// <summary>
    /// Only the horizontal part of the direction is used, so the menu does not tilt.
    /// </summary>
    public static Quaternion CalcLevelGuiRotation(ARTransforms arTransforms, InputHandler inputHandler) {
        return Quaternion.LookRotation(x0z(CalcLevelGuiDirection(arTransforms, inputHandler)));
    }

    public static bool CalcLevelGuiTransformHasChanged(ARTransforms arTransforms, InputHandler inputHandler, Transform tfm) {
        return GUI_ANGLE_THRESHOLD < Quaternion.Angle(tfm.localRotation, CalcLevelGuiRotation(arTransforms, inputHandler));
    }

    /// <summary>
    /// As level select: in the start scene a fixed spot facing the start point, cached on first use
    /// in startPosition and startRotation; otherwise in front of the head.
    /// </summary>
    public static void PositionMenuGui(Transform menu, ARTransforms arTransforms, InputHandler inputHandler, MenuSettings menuSettings, WorldContext worldContext, ref Vector3? startPosition, ref float? startRotation) {
        if (worldContext.activeWorldScene == "AdditiveVRStart") {
            if (!startPosition.HasValue || !startRotation.HasValue) {
                var startArgs = EvbeDex.SingleInstanceBehavior<PalazzoPlatformVR>.Instance.startPosition;
                startRotation = Vector3.Angle(startArgs.forward, menu.TransformVector(menuSettings.startMenuPosition));
                startPosition = menu.parent.TransformPoint(menuSettings.startMenuPosition);
            }

            var goalRot = Quaternion.Euler(0, -startRotation.Value, 0);
            menu.position = goalRot * startPosition.Value;
            menu.forward = x0z(EvbeDex.SingleInstanceBehavior<PalazzoPlatformVR>.Instance.startPosition.position - menu.position);
        }
        else {
            menu.localPosition = CalcLevelGuiPosition(arTransforms, inputHandler, menuSettings);
            menu.localRotation = CalcLevelGuiRotation(arTransforms, inputHandler);
        }
    }

    /// <summary>
    /// Turns a global zero-based index into a one-based number within its world. For example, with
    /// worlds of 10 and 12 levels, index 13 becomes "4. name".
    /// </summary>
    public static string CalcVisibleLevelName(int levelIndex, string levelNameStringId, PalazzoWorld[] worldPrefabs) {
        ++levelIndex;
        for (int i = 0; i < worldPrefabs.Length; ++i) {
            if (levelIndex > worldPrefabs[i].levels.Length) {
                levelIndex -= worldPrefabs[i].levels.Length;
            }
            else {
                break;
            }
        }

        if (!EvbeDex.Singleton<EvbeDex.Locale>.Instance.TryGetString(levelNameStringId, out string levelName)) {
            PalazzoDebug.Warn($"No string id for {levelNameStringId}");
        }
        return string.Format("{0}. {1}", levelIndex, levelName);
    }

    public static string GetLocalizedString(string stringId) {
        if (!EvbeDex.Singleton<EvbeDex.Locale>.Instance.TryGetString(stringId, out string descr)) {
            PalazzoDebug.Warn($"No string id for {stringId}");
        }

        return descr;
    }

    /// <summary>
    /// Cubic Bezier in Bernstein form: t=0 gives p0, t=1 gives p3, and t=0.5 gives (p0 + 3p1 + 3p2
    /// + p3)/8.
    /// </summary>
    public static Vector3 CalculateCubicBezierPoint(float t, Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3) {
        float u = 1.0f - t;
        Vector3 p = u * u * u * p0;
        p += 3 * u * u * t * p1;
        p += 3 * u * t * t * p2;
        p += t * t * t * p3;

        return p;
    }
}
