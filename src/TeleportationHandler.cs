using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Moves the player and the bird platform between the level's teleport points, and shows or hides
/// the points.
/// </summary>
public sealed class TeleportationHandler
{
    /// <summary>
    /// Where the bird platform stands from a point without custom placement: front left.
    /// </summary>
    static readonly Vector3 DEFAULT_BIRD_PLATFORM_OFFSET = new Vector3(-0.7f, 0f, 0.6f);
    const float BIRD_HIT_POINT_MAX_SQR_DISTANCE = 0.5f * 0.5f;

    readonly ARTransforms arTransforms;
    readonly InputHandler inputHandler;
    readonly PalazzoTriggers palazzoTriggers;
    readonly LevelContext levelContext;
    readonly FadeHandler fadeHandler;
    readonly Action onTeleport;
    readonly PalazzoComponentBirdPlatform birdPlatform;
    readonly HashSet<PalazzoComponentBird> birdsThatHitAPoint = new HashSet<PalazzoComponentBird>();

    LevelBlockProxyTeleportationPoint startPoint;
    TeleportationComponent pending;


    public TeleportationHandler(ARTransforms arTransforms, InputHandler inputHandler, PalazzoTriggers palazzoTriggers, WorldContext worldContext, LevelContext levelContext, FadeHandler fadeHandler, Action onTeleport, PalazzoComponentBirdPlatform birdPlatform)
    {
        this.arTransforms = arTransforms;
        this.inputHandler = inputHandler;
        this.palazzoTriggers = palazzoTriggers;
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
        point.hoverHighlight.SetActive(false);
    }


    /// <summary>
    /// Brings back the visuals HidePoint took away; the hover highlight stays as it is.
    /// </summary>
    static void ShowPoint(TeleportationComponent point)
    {
        point.hidden = false;
        point.visualRoot.SetActive(true);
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
                ShowPoint(point);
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
        var points = levelContext.teleportationPoints;
        var birds = levelContext.birds;
        for (int i = 0, ni = points.Count; i < ni; i++)
        {
            var point = points[i];
            if (point.state != point.prevState)
            {
                point.prevState = point.state;
                point.hoverHighlight.SetActive(point.state == TeleportationPointState.Hover);
                if (point.state == TeleportationPointState.Hover)
                {
                    palazzoTriggers.OnHoverTeleportationPoint(point);
                }
                else if (point.state == TeleportationPointState.Selected)
                {
                    pending = point;
                    inputHandler.PlayHapticOnce(HapticType.LaserFire, InputType.MenuHand);
                    fadeHandler.Fade(0.4f, () => { if (pending == point) TeleportTo(point); });
                }
            }

            if (point.hidden)
            {
                continue;
            }

            for (int j = 0, nj = birds.Count; j < nj; j++)
            {
                var bird = birds[j];
                if (bird.flightState == BirdFlightState.InFlight && Vector3.SqrMagnitude(bird.transform.position - point.transform.position) < BIRD_HIT_POINT_MAX_SQR_DISTANCE && birdsThatHitAPoint.Add(bird))
                {
                    palazzoTriggers.OnBirdHitTeleportationPoint(bird);
                }
            }
        }
    }


    /// <summary>
    /// Reads only level.levelSettings: the level may already be destroyed.
    /// </summary>
    public void GoToLevelStartPosition(PalazzoComponentLevel level, bool fade)
    {
        startPoint = level.levelSettings.startPoint;
        birdPlatform.gameObject.SetActive(true);
        if (fade)
        {
            fadeHandler.Fade(0.4f, RestartLevel);
        }
        else
        {
            RestartLevel();
        }
    }


    public void SetLocalPositionAndLocalRotation(Vector3 localPosition, Quaternion localRotation)
    {
        arTransforms.ARCameraRoot.localPosition = localPosition;
        arTransforms.ARCameraRoot.localRotation = localRotation;
        Reset();
    }


    void TeleportTo(TeleportationComponent point)
    {
        var points = levelContext.teleportationPoints;
        for (int i = 0, ni = points.Count; i < ni; i++)
        {
            if (points[i].state == TeleportationPointState.Current)
            {
                points[i].state = TeleportationPointState.Idle;
                ShowPoint(points[i]);
            }
        }
        point.state = TeleportationPointState.Current;
        HidePoint(point);
        pending = null;
        MoveTo(point.transform.localPosition, point.useCustomPlacement, point.birdPlatformOffset, point.birdPlatformRotation);
    }


    /// <summary>
    /// Puts the head over a level-local point facing the level centre, and the bird platform beside it.
    /// </summary>
    void MoveTo(Vector3 levelPosition, bool useCustomPlacement, Vector3 birdPlatformOffset, Vector3 birdPlatformRotation)
    {
        var levelRoot = arTransforms.ARLevelRoot;
        var cameraRoot = arTransforms.ARCameraRoot;
        var facing = Quaternion.LookRotation(-PalazzoAux.x0z(levelPosition));

        cameraRoot.rotation = Quaternion.LookRotation(PalazzoAux.x0z(levelRoot.rotation * facing * Vector3.forward));
        var head = cameraRoot.rotation * PalazzoAux.x0z(inputHandler.GetHeadLocalPosition());
        cameraRoot.position = PalazzoAux.x0z(levelRoot.TransformPoint(levelPosition) - head) + new Vector3(0.0f, cameraRoot.position.y, 0.0f);

        var offset = useCustomPlacement ? birdPlatformOffset : DEFAULT_BIRD_PLATFORM_OFFSET;
        var rotation = useCustomPlacement ? Quaternion.Euler(birdPlatformRotation) : Quaternion.identity;
        birdPlatform.transform.SetPositionAndRotation(levelRoot.TransformPoint(levelPosition + facing * offset), levelRoot.rotation * facing * rotation);

        onTeleport();
        palazzoTriggers.OnTeleport();
    }


    /// <summary>
    /// Forgets the level: current point, remembered start point, pending teleport.
    /// </summary>
    public void Reset()
    {
        startPoint = null;
        pending = null;
        birdsThatHitAPoint.Clear();
    }


    /// <summary>
    /// Goes back to the remembered start point.
    /// </summary>
    public void RestartLevel()
    {
        birdsThatHitAPoint.Clear();
        MoveTo(startPoint.transform.localPosition, startPoint.useCustomPlacement, startPoint.birdPlatformOffset, startPoint.birdPlatformRotation);
    }
}
