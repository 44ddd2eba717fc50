/*
 * Each frame the slingshot is not aiming, Tick casts a preview arc from the menu hand and lets
 * IsIntersectingTrajectory test each step against the teleport points before it falls back to a
 * physics raycast. The point found becomes Hover, other Idle or Hover points go back to Idle, and
 * Selected or Current points are left as they are. Entering or leaving hover is reported once per
 * change, entering also plays a haptic, and a trigger press while hovering marks the point
 * Selected.
 */
using System;
using UnityEngine;

/// <summary>
/// Aims at the level's teleport points and marks the hovered and the selected one.
/// </summary>
public sealed class TeleportAimHandler
{
    /// <summary>
    /// An arc point closer than this to a point's centre hovers it; the points' colliders stay off.
    /// </summary>
    const float HOVER_MAX_SQR_DISTANCE = 0.6f * 0.6f;

    readonly PalazzoComponentSlingshot slingshot;
    readonly InputHandler inputHandler;
    readonly LevelContext levelContext;
    readonly TrajectoryHandler trajectoryHandler;
    readonly Action<bool> onTeleportHovering;

    /// <summary>
    /// Rebuilt on every Tick: cleared at the start and set only from inside the trajectory
    /// callback.
    /// </summary>
    TeleportationComponent hovered;
    /// <summary>
    /// The last reported hover state, so onTeleportHovering fires only on changes.
    /// </summary>
    bool wasHovering;


    public TeleportAimHandler(PalazzoComponentSlingshot slingshot, InputHandler inputHandler, LevelContext levelContext, TrajectoryHandler trajectoryHandler, TensionHand tensionHand, Action<bool> onTeleportHovering)
    {
        this.slingshot = slingshot;
        this.inputHandler = inputHandler;
        this.levelContext = levelContext;
        this.trajectoryHandler = trajectoryHandler;
        this.onTeleportHovering = onTeleportHovering;
    }


    /// <summary>
    /// The hit test passed to UpdateTrajectory. Hidden points and the Current one are skipped, and
    /// the first point in list order within 0.6 of pos wins. For example, a point 0.5 away gives
    /// 0.25 &lt; 0.36 and is hovered.
    /// </summary>
    bool IsIntersectingTrajectory(Vector3 pos, Vector3 dir, float len)
    {
        var points = levelContext.teleportationPoints;
        for (int i = 0, ni = points.Count; i < ni; i++)
        {
            var point = points[i];
            if (!point.hidden && point.state != TeleportationPointState.Current && Vector3.SqrMagnitude(pos - point.transform.position) < HOVER_MAX_SQR_DISTANCE)
            {
                hovered = point;
                return true;
            }
        }
        return Physics.Raycast(pos, dir, len);
    }


    public void Tick()
    {
        // The pointing hand is the menu hand; the slingshot's hand is busy while aiming.
        hovered = null;
        // While aiming, no arc is cast, so hovered stays null and any Hover point falls back to
        // Idle below.
        if (!slingshot.isAiming)
        {
            var forward = inputHandler.GetHandUnityWorldRotation(InputType.MenuHand) * Vector3.forward;
            trajectoryHandler.UpdateTrajectory(inputHandler.GetHandPalazzoWorldPosition(InputType.MenuHand), PalazzoAux.CalcTrajectoryVelocity(forward), Physics.gravity, 0, IsIntersectingTrajectory);
        }

        var points = levelContext.teleportationPoints;
        for (int i = 0, ni = points.Count; i < ni; i++)
        {
            var point = points[i];
            // Only Idle and Hover are rewritten, so a Selected or Current point keeps its state.
            if (point.state == TeleportationPointState.Idle || point.state == TeleportationPointState.Hover)
            {
                point.state = point == hovered ? TeleportationPointState.Hover : TeleportationPointState.Idle;
            }
        }

        bool isHovering = hovered != null;
        if (isHovering != wasHovering)
        {
            wasHovering = isHovering;
            onTeleportHovering(isHovering);
            if (isHovering)
            {
                inputHandler.PlayHapticOnce(HapticType.LaserTouch, InputType.MenuHand);
            }
        }

        // Selected is outside the Idle and Hover pair, so later Ticks no longer reset it.
        if (isHovering && inputHandler.TriggerPressDown())
        {
            hovered.state = TeleportationPointState.Selected;
            inputHandler.PlayHapticOnce(HapticType.LaserLock, InputType.MenuHand);
        }
    }
}
