using System;
using UnityEngine;

/// <summary>
/// Moves the player and the bird platform between the level's teleport points, and shows or hides
/// the points.
/// </summary>
public sealed class TeleportationHandler
{
    readonly ARTransforms arTransforms;
    readonly InputHandler inputHandler;
    readonly PalazzoTriggers palazzoTriggers;
    readonly WorldContext worldContext;
    readonly LevelContext levelContext;
    readonly FadeHandler fadeHandler;
    readonly Action onTeleport;
    readonly PalazzoComponentBirdPlatform birdPlatform;


    public TeleportationHandler(ARTransforms arTransforms, InputHandler inputHandler, PalazzoTriggers palazzoTriggers, WorldContext worldContext, LevelContext levelContext, FadeHandler fadeHandler, Action onTeleport, PalazzoComponentBirdPlatform birdPlatform)
    {
        this.arTransforms = arTransforms;
        this.inputHandler = inputHandler;
        this.palazzoTriggers = palazzoTriggers;
        this.worldContext = worldContext;
        this.levelContext = levelContext;
        this.fadeHandler = fadeHandler;
        this.onTeleport = onTeleport;
        this.birdPlatform = birdPlatform;
    }


    /// <summary>
    /// Static because the level factory hides every point while spawning and has no handler. Only
    /// the visuals go; the point's object stays active.
    /// </summary>
    public static void HidePoint(TeleportationComponent point)
    {
        point.hidden = true;
        point.visualRoot.SetActive(false);
    }


    /// <summary>
    /// Reveals every point except the one the player stands on. Calling it again changes nothing.
    /// </summary>
    public void Show()
    {
        var points = levelContext.teleportationPoints;
        for (int i = 0; i < points.Count; i++)
        {
            var point = points[i];
            if (point.state != TeleportationPointState.Current)
            {
                point.hidden = false;
                point.visualRoot.SetActive(true);
            }
        }
    }


    public void Hide()
    {
        var points = levelContext.teleportationPoints;
        for (int i = 0; i < points.Count; i++)
        {
            HidePoint(points[i]);
        }
    }


    public void Tick()
    {
    }


    /// <summary>
    /// Reads only level.levelSettings: the level may already be destroyed.
    /// </summary>
    public void GoToLevelStartPosition(PalazzoComponentLevel level, bool fade)
    {
    }


    public void SetLocalPositionAndLocalRotation(Vector3 localPosition, Quaternion localRotation)
    {
    }


    /// <summary>
    /// Forgets the level: current point, remembered start point, pending teleport.
    /// </summary>
    public void Reset()
    {
    }


    /// <summary>
    /// Goes back to the remembered start point.
    /// </summary>
    public void RestartLevel()
    {
    }
}
