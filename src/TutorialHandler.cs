using UnityEngine;

/// <summary>
/// Shows the tutorial hints on the levels that have them.
/// </summary>
public sealed class TutorialHandler
{
    readonly TutorialComponent tutorialComponent;
    readonly Transform tutorialPlacement;
    readonly InputHandler inputHandler;
    readonly LevelContext levelContext;
    readonly PalazzoTriggers palazzoTriggers;
    readonly PalazzoComponentSlingshot slingshot;
    readonly SlingshotSettings slingshotSettings;
    readonly TutorialSettings tutorialSettings;


    public TutorialHandler(TutorialComponent tutorialComponent, Transform tutorialPlacement, InputHandler inputHandler, LevelContext levelContext, PalazzoTriggers palazzoTriggers, PalazzoComponentSlingshot slingshot, SlingshotSettings slingshotSettings, TutorialSettings tutorialSettings)
    {
        this.tutorialComponent = tutorialComponent;
        this.tutorialPlacement = tutorialPlacement;
        this.inputHandler = inputHandler;
        this.levelContext = levelContext;
        this.palazzoTriggers = palazzoTriggers;
        this.slingshot = slingshot;
        this.slingshotSettings = slingshotSettings;
        this.tutorialSettings = tutorialSettings;
    }


    public void Reset()
    {
    }


    public void Show()
    {
    }


    public void Hide()
    {
    }


    public void Tick()
    {
    }


    public void OnTeleport()
    {
    }


    public void OnTeleportHovering(bool hovering)
    {
    }
}
