using System;

/// <summary>
/// Aims at the level's teleport points and marks the hovered and the selected one.
/// </summary>
public sealed class TeleportAimHandler
{
    readonly PalazzoComponentSlingshot slingshot;
    readonly InputHandler inputHandler;
    readonly LevelContext levelContext;
    readonly TrajectoryHandler trajectoryHandler;
    readonly TensionHand tensionHand;
    readonly Action<bool> onTeleportHovering;


    public TeleportAimHandler(PalazzoComponentSlingshot slingshot, InputHandler inputHandler, LevelContext levelContext, TrajectoryHandler trajectoryHandler, TensionHand tensionHand, Action<bool> onTeleportHovering)
    {
        this.slingshot = slingshot;
        this.inputHandler = inputHandler;
        this.levelContext = levelContext;
        this.trajectoryHandler = trajectoryHandler;
        this.tensionHand = tensionHand;
        this.onTeleportHovering = onTeleportHovering;
    }


    public void Tick()
    {
    }
}
